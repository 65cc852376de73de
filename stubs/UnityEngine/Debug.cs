// Stand-in for UnityEngine.Debug: log calls written to standard output (and handed to Application's log callback).
using System;

namespace UnityEngine
{
	public enum LogType
	{
		Error = 0,
		Assert = 1,
		Warning = 2,
		Log = 3,
		Exception = 4
	}

	public partial class Debug
	{
		static void Write(LogType type, object message, Object context, string stackTrace)
		{
			string text = message == null ? "Null" : message.ToString();
			string prefix = type == LogType.Log ? "" : type + ": ";
			Console.Out.WriteLine(prefix + text);
			Console.Out.Flush();
			Application.RaiseLog(text, stackTrace ?? "", type);
		}

		public static void Log(object message) { Write(LogType.Log, message, null, null); }
		public static void LogWarning(object message) { Write(LogType.Warning, message, null, null); }
		public static void LogError(object message) { Write(LogType.Error, message, null, null); }

		public static void LogException(Exception exception)
		{
			Write(LogType.Exception, exception.GetType().Name + ": " + exception.Message, null, exception.StackTrace);
			if (exception.StackTrace != null)
				Console.Out.WriteLine(exception.StackTrace);
		}

		/// <summary>
		/// The empty body does nothing here; Unity's Debug.Break pauses the Editor.
		/// </summary>
		public static void Break()
		{
		}
	}

	public partial class UnityException : Exception
	{
		public UnityException()
		{
		}

		public UnityException(string message) : base(message)
		{
		}

		public UnityException(string message, Exception innerException) : base(message, innerException)
		{
		}
	}
}
