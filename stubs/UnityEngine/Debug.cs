// Stand-in for the Unity engine's Debug and its log types: each message is a line on standard
// output, and goes to Application.logMessageReceived as the engine's console would.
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

    public static class Debug
    {
        private static readonly object s_Lock = new object();

        public static void Log(object message)
        {
            Write(LogType.Log, message);
        }

        public static void LogWarning(object message)
        {
            Write(LogType.Warning, message);
        }

        public static void LogError(object message)
        {
            Write(LogType.Error, message);
        }

        public static void LogException(Exception exception)
        {
            Write(LogType.Exception, exception);
        }

        private static void Write(LogType type, object message)
        {
            string text = message == null ? "Null" : message.ToString();
            // Here only an exception carries a stack trace; Unity by default also passes the
            // caller's stack trace to logMessageReceived for plain log, warning and error
            // messages.
            string stackTrace = string.Empty;
            Exception exception = message as Exception;
            if (exception != null)
            {
                text = exception.GetType().Name + ": " + exception.Message;
                stackTrace = exception.StackTrace ?? string.Empty;
            }
            string prefix = type == LogType.Log ? string.Empty : "[" + type + "] ";
            lock (s_Lock)
            {
                Console.Out.WriteLine(prefix + text);
                if (stackTrace.Length > 0)
                {
                    Console.Out.WriteLine(stackTrace);
                }
            }
            Application.RaiseLogMessage(text, stackTrace, type);
        }
    }
}
