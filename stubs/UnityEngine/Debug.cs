// Stand-in for UnityEngine.Debug: log calls written to standard output (and handed to Application's log callbacks); drawing calls do nothing.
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
		public static bool isDebugBuild
		{
			get { return false; }
		}

		static void Write(LogType type, object message, Object context, string stackTrace)
		{
			string text = message == null ? "Null" : message.ToString();
			string prefix = type == LogType.Log ? "" : type + ": ";
			Console.Out.WriteLine(prefix + text);
			Console.Out.Flush();
			Application.RaiseLog(text, stackTrace ?? "", type);
		}

		public static void Log(object message) { Write(LogType.Log, message, null, null); }
		public static void Log(object message, Object context) { Write(LogType.Log, message, context, null); }
		public static void LogWarning(object message) { Write(LogType.Warning, message, null, null); }
		public static void LogWarning(object message, Object context) { Write(LogType.Warning, message, context, null); }
		public static void LogError(object message) { Write(LogType.Error, message, null, null); }
		public static void LogError(object message, Object context) { Write(LogType.Error, message, context, null); }
		public static void LogFormat(string format, params object[] args) { Write(LogType.Log, string.Format(format, args), null, null); }
		public static void LogFormat(Object context, string format, params object[] args) { Write(LogType.Log, string.Format(format, args), context, null); }
		public static void LogWarningFormat(string format, params object[] args) { Write(LogType.Warning, string.Format(format, args), null, null); }
		public static void LogWarningFormat(Object context, string format, params object[] args) { Write(LogType.Warning, string.Format(format, args), context, null); }
		public static void LogErrorFormat(string format, params object[] args) { Write(LogType.Error, string.Format(format, args), null, null); }
		public static void LogErrorFormat(Object context, string format, params object[] args) { Write(LogType.Error, string.Format(format, args), context, null); }

		public static void LogException(Exception exception)
		{
			Write(LogType.Exception, exception.GetType().Name + ": " + exception.Message, null, exception.StackTrace);
			if (exception.StackTrace != null)
				Console.Out.WriteLine(exception.StackTrace);
		}

		public static void LogException(Exception exception, Object context)
		{
			LogException(exception);
		}

		public static void Assert(bool condition)
		{
			if (!condition)
				Write(LogType.Assert, "Assertion failed", null, null);
		}

		public static void Assert(bool condition, object message)
		{
			if (!condition)
				Write(LogType.Assert, message, null, null);
		}

		public static void Assert(bool condition, string message)
		{
			if (!condition)
				Write(LogType.Assert, message, null, null);
		}

		public static void Break()
		{
		}

		public static void DrawLine(Vector3 start, Vector3 end)
		{
		}

		public static void DrawLine(Vector3 start, Vector3 end, Color color)
		{
		}

		public static void DrawLine(Vector3 start, Vector3 end, Color color, float duration)
		{
		}

		public static void DrawRay(Vector3 start, Vector3 dir)
		{
		}

		public static void DrawRay(Vector3 start, Vector3 dir, Color color)
		{
		}

		public static void DrawRay(Vector3 start, Vector3 dir, Color color, float duration)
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
