// Stands in for UnityEngine.Debug and LogType: log calls write to the console; debug lines draw nothing.
using System;

namespace UnityEngine
{
    /// <summary>
    /// Unlike Unity, LogType has no Assert (Unity's 1); the other values match Unity's.
    /// </summary>
    public enum LogType { Error = 0, Warning = 2, Log = 3, Exception = 4 }

    public static class Debug
    {
        /// <summary>
        /// The context object is ignored here, whereas Unity links the log entry to it.
        /// </summary>
        static void Write(LogType type, object message, Object context)
        {
            string text = message is Exception ex ? ex.ToString() : message?.ToString() ?? "Null";
            string prefix = type == LogType.Log ? "" : type + ": ";
            if (type == LogType.Log) Console.Out.WriteLine(prefix + text);
            else Console.Error.WriteLine(prefix + text);
        }

        public static void Log(object message) { Write(LogType.Log, message, null); }
        public static void LogWarning(object message) { Write(LogType.Warning, message, null); }
        public static void LogError(object message) { Write(LogType.Error, message, null); }
        public static void LogException(Exception exception) { Write(LogType.Exception, exception, null); }
        public static void LogException(Exception exception, Object context) { Write(LogType.Exception, exception, context); }

        public static void DrawLine(Vector3 start, Vector3 end) { }
        public static void DrawLine(Vector3 start, Vector3 end, Color color, float duration) { }
        public static void DrawRay(Vector3 start, Vector3 dir, Color color, float duration) { }
    }
}
