// Stand-in of the Unity engine (UnityEngine): Debug, printing to the console.
using System;

namespace UnityEngine
{
	internal enum LogType
	{
		Error = 0,
		Warning = 2,
		Log = 3,
		Exception = 4
	}

	public static class Debug
	{
		public static void Log(object message)
		{
			_Write(LogType.Log, message);
		}

		public static void LogWarning(object message)
		{
			_Write(LogType.Warning, message);
		}

		public static void LogError(object message)
		{
			_Write(LogType.Error, message);
		}

		public static void LogException(Exception exception)
		{
			Host.exceptions.Add(exception);
			_Write(LogType.Exception, exception);
		}

		/// <summary>
		/// Prints to standard output instead of Unity's log; plain logs get no prefix.
		/// </summary>
		private static void _Write(LogType type, object message)
		{
			string text = message == null ? "Null" : message.ToString();
			Console.WriteLine(type == LogType.Log ? text : type + ": " + text);
		}
	}
}
