/*
 * Logging interface for categorized messages and for errors, each built from any number of
 * objects.
 */
namespace GameLogic
{
	public interface ILogMessager
	{
		void Log(LogMessageType logType, params object[] log);
		void Error(params object[] log);
	}
}
