// Stand-in for Unity's UnityEngine.Debug and LogType: log messages to the console (and to an internal event for the host and tests).
using System;

namespace UnityEngine
{
    public enum LogType { Error = 0, Assert = 1, Warning = 2, Log = 3, Exception = 4 }

    public static class Debug
    {
        // Every message logged: its type and text (an exception's ToString() for LogException).
        internal static event Action<LogType, string> Logged;
        // Env UNITY_LOG_QUIET=1 (or false here) keeps the console quiet; Logged still hears everything.
        internal static bool ToConsole = Environment.GetEnvironmentVariable("UNITY_LOG_QUIET") != "1";

        internal static void Write(LogType type, string text)
        {
            if (ToConsole)
            {
                if (type == LogType.Log) Console.Out.WriteLine(text);
                else Console.Error.WriteLine("[" + type + "] " + text);
            }
            Logged?.Invoke(type, text);
        }
        static string Text(object message) => message == null ? "Null" : message.ToString();

        public static void Log(object message) => Write(LogType.Log, Text(message));
        public static void Log(object message, Object context) => Write(LogType.Log, Text(message));
        public static void LogWarning(object message) => Write(LogType.Warning, Text(message));
        public static void LogError(object message) => Write(LogType.Error, Text(message));
        public static void LogException(Exception exception) => Write(LogType.Exception, exception.ToString());
        public static void LogException(Exception exception, Object context) => Write(LogType.Exception, exception.ToString());
    }
}
