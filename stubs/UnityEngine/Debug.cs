// Stand-in for the Unity engine (UnityEngine): Debug. Every message goes to
// Application.logMessageReceived; with no handler attached it is written to stderr.
using System;

namespace UnityEngine
{
	public enum LogType { Error, Assert, Warning, Log, Exception }

	public static class Debug
	{
		public static void Log(object message) { Application.Log(message, LogType.Log); }
		public static void LogWarning(object message) { Application.Log(message, LogType.Warning); }
		public static void LogError(object message) { Application.Log(message, LogType.Error); }
		public static void LogException(Exception exception) { Application.Log(exception, LogType.Exception); }
	}
}
