// Stand-in for UnityEngine.Debug (Unity engine): log messages go to the console (Player.LogWriter) and to
// Application.logMessageReceived.
using System;

namespace UnityEngine
{
	public static class Debug
	{
		static readonly object writeLock = new object();
		[ThreadStatic] static bool inHandler;

		public static void Log(object message)
		{
			// Log, LogWarning and LogError hand logMessageReceived an empty stack trace here,
			// where Unity passes the stack of the call.
			Write(LogType.Log, Text(message), string.Empty, Text(message));
		}

		public static void LogWarning(object message)
		{
			Write(LogType.Warning, Text(message), string.Empty, "Warning: " + Text(message));
		}

		public static void LogError(object message)
		{
			Write(LogType.Error, Text(message), string.Empty, "Error: " + Text(message));
		}

		public static void LogException(Exception exception)
		{
			Write(LogType.Exception, exception.GetType().Name + ": " + exception.Message, exception.StackTrace ?? string.Empty,
				"Exception: " + exception);
		}

		static string Text(object message)
		{
			return message is null ? "Null" : message.ToString();
		}

		/// <summary>Writes the console line and raises Application.logMessageReceived (not from inside a handler).</summary>
		static void Write(LogType type, string condition, string stackTrace, string consoleLine)
		{
			lock (writeLock)
			{
				StandIn.Player.LogWriter?.WriteLine(consoleLine);
			}
			if (inHandler)
				return;
			inHandler = true;
			try
			{
				Application.RaiseLogMessage(condition, stackTrace, type);
			}
			catch (Exception e)
			{
				lock (writeLock)
				{
					StandIn.Player.LogWriter?.WriteLine("Exception in a log handler: " + e);
				}
			}
			finally
			{
				inHandler = false;
			}
		}
	}
}
