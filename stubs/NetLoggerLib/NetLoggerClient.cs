// Stand-in for the NetLoggerLib network logger: there is no log server; LogMessager only names the client and implements its listener.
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
	}
}
