/*
 * Writes game messages to the Unity console: Log prints only enabled types, prefixed with the
 * type, while Error prints every message as an error. The net-logger callbacks and frame hooks do
 * nothing except log a failed init.
 */
using System.Collections.Generic;
using NetLoggerLib;
using UnityEngine;

namespace GameLogic
{
	public class LogMessager : ILogMessager, NetLoggerClient.IListener
	{
		private HashSet<LogMessageType> LogFlag;
		private readonly NetLoggerClient NetLoggerClient;
		private Vector2 Scroll;

		public LogMessager()
		{
			// Log drops any type outside this set.
			LogFlag = new HashSet<LogMessageType>
			{
				LogMessageType.Test,
				LogMessageType.StateMachine,
				LogMessageType.GameplayCore,
			};
		}

		public void OnUpdate()
		{
		}

		public void NewFrame()
		{
		}

		public void LogFrame(LogMessageType type, params object[] log)
		{
		}

		public void Log(LogMessageType logType, params object[] log)
		{
			if (!this.LogFlag.Contains(logType))
			{
				return;
			}
			var text = logType + ": " + ToString(log);
			Debug.Log(text);
		}

		public void Error(params object[] log)
		{
			var text = ToString(log);
			Debug.LogError(text);
		}

		private string ToString(params object[] log)
		{
			var result = string.Empty;
			foreach (object o in log)
			{
				// Items are joined with a trailing separator, so (1, "a") gives "1, a, ".
				result += o + ", ";
			}
			return result;
		}

		#region NetLoggerClient.IListener

		public void Log(int offset, string text)
		{
		}

		public void OnInit(int clientId)
		{
		}

		public void OnInitError()
		{
			Debug.Log("Net logger init fail");
		}

		public void OnApplicationQuit()
		{
		}

		#endregion NetLoggerClient.IListener
	}
}
