// Stand-in for Unity's Debug (written fresh from Unity's documented behaviour): the log goes to
// the console, one line per message, and to Application.logMessageReceived.
using System;

namespace UnityEngine
{
	public enum LogType { Error = 0, Assert = 1, Warning = 2, Log = 3, Exception = 4 }

	public static class Debug
	{
		public static bool isDebugBuild { get; set; } = true;

		public static void Log(object message) { Write(LogType.Log, message); }
		public static void LogWarning(object message) { Write(LogType.Warning, message); }
		public static void LogError(object message) { Write(LogType.Error, message); }
		public static void LogError(object message, Object context) { Write(LogType.Error, message); }
		public static void LogException(Exception exception) { Write(LogType.Exception, exception); }

		static readonly object s_Lock = new object();
		static void Write(LogType type, object message)
		{
			string text = message is Exception e ? e.GetType().Name + ": " + e.Message + "\n" + e.StackTrace : message?.ToString() ?? "Null";
			lock (s_Lock)
			{
				Console.WriteLine(type == LogType.Log ? text : "[" + type + "] " + text);
			}
			Application.RaiseLog(text, message is Exception ex ? ex.StackTrace : "", type);
		}
	}
}
