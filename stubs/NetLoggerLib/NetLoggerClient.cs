// Stand-in for the NetLoggerLib network logger: there is no log server, so a client reports that its init failed.
namespace NetLoggerLib
{
	public class NetLoggerClient
	{
		public interface IListener
		{
			void Log(int offset, string text);
			void OnInit(int clientId);
			void OnInitError();
			void OnApplicationQuit();
		}

		public NetLoggerClient(IListener listener)
		{
			listener.OnInitError();
		}
	}
}
