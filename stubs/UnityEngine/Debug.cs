// Stand-in for UnityEngine.Debug: writes each message to stdout with its level and hands it to Application.logMessageReceived.
using System;

namespace UnityEngine
{
    public static class Debug
    {
        public static void Log(object message) { Write(LogType.Log, message); }
        public static void LogWarning(object message) { Write(LogType.Warning, message); }
        public static void LogError(object message) { Write(LogType.Error, message); }
        public static void LogException(Exception exception) { LogException(exception, null); }
        /// <summary>
        /// The context is ignored here; Unity uses it to point the message at that object in the
        /// editor.
        /// </summary>
        public static void LogException(Exception exception, Object context)
        {
            Write(LogType.Exception, exception.GetType().Name + ": " + exception.Message, exception.StackTrace);
        }

        static void Write(LogType type, object message, string stack = null)
        {
            string text = message == null ? "Null" : message.ToString();
            Console.Out.WriteLine("[" + type + "] " + text);
            Application.Report(text, stack ?? "", type);
        }
    }

    public enum LogType { Error, Assert, Warning, Log, Exception }
}
