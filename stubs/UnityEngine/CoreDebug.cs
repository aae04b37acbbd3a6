// Stand-in for UnityEngine.Debug: every log is one line on standard output ("Warning: " and "Error: " before the others).
using System;

namespace UnityEngine
{
	public static class Debug
	{
		public static bool isDebugBuild => true;

		public static void Log(object message) => Write("", message);
		public static void Log(object message, Object context) => Write("", message);
		public static void LogWarning(object message) => Write("Warning: ", message);
		public static void LogWarning(object message, Object context) => Write("Warning: ", message);
		public static void LogError(object message) => Write("Error: ", message);
		public static void LogError(object message, Object context) => Write("Error: ", message);

		public static void LogFormat(string format, params object[] args) => Write("", string.Format(format, args));
		public static void LogFormat(Object context, string format, params object[] args) => Write("", string.Format(format, args));
		public static void LogWarningFormat(string format, params object[] args) => Write("Warning: ", string.Format(format, args));
		public static void LogWarningFormat(Object context, string format, params object[] args) => Write("Warning: ", string.Format(format, args));
		public static void LogErrorFormat(string format, params object[] args) => Write("Error: ", string.Format(format, args));
		public static void LogErrorFormat(Object context, string format, params object[] args) => Write("Error: ", string.Format(format, args));

		public static void LogException(Exception exception) => LogException(exception, null);

		/// <summary>The exception's type and message, and where it was thrown, on one line.</summary>
		public static void LogException(Exception exception, Object context)
		{
			string where = exception.StackTrace?.Split('\n')[0].Trim();
			Write("Error: ", $"{exception.GetType().FullName}: {exception.Message}" + (string.IsNullOrEmpty(where) ? "" : " (" + where + ")"));
		}

		private static void Write(string prefix, object message)
		{
			string text = message?.ToString() ?? "Null";
			Console.Out.WriteLine(prefix + text.Replace("\r", "").Replace('\n', ' '));
		}
	}
}
