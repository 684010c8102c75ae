// Stand-in for the Unity engine (UnityEngine.dll): Debug logging to Engine.LogWriter and the registered log callback.
using System;

namespace UnityEngine
{
    public enum LogType
    {
        Error = 0, Assert = 1, Warning = 2, Log = 3, Exception = 4
    }

    public static class Debug
    {
        /// <summary>
        /// Log and LogWarning hand the callback an empty stack trace, and every context argument is
        /// ignored; Unity by default passes the script stack trace with these messages too.
        /// </summary>
        public static void Log(object message) { Write(LogType.Log, message, ""); }
        public static void Log(object message, Object context) { Write(LogType.Log, message, ""); }
        public static void LogWarning(object message) { Write(LogType.Warning, message, ""); }
        public static void LogWarning(object message, Object context) { Write(LogType.Warning, message, ""); }
        public static void LogError(object message) { Write(LogType.Error, message, Environment.StackTrace); }
        public static void LogError(object message, Object context) { Write(LogType.Error, message, Environment.StackTrace); }

        public static void LogException(Exception exception)
        {
            Write(LogType.Exception, exception.GetType().Name + ": " + exception.Message, exception.StackTrace ?? "");
        }

        static void Write(LogType type, object message, string stackTrace)
        {
            string text = message == null ? "Null" : message.ToString();
            if (Engine.LogWriter != null)
            {
                string prefix = type == LogType.Log ? "" : type + ": ";
                lock (Engine.LogWriter) Engine.LogWriter.WriteLine(prefix + text + (type == LogType.Exception ? Environment.NewLine + stackTrace : ""));
            }
            Application.LogCallback callback = Application.logCallback;
            if (callback == null) return;
            try
            {
                callback(text, stackTrace, type);
            }
            catch (Exception ex)
            {
                if (Engine.LogWriter != null) lock (Engine.LogWriter) Engine.LogWriter.WriteLine("Exception in log callback: " + ex);
            }
        }
    }
}
