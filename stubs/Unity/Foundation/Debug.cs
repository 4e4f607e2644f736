// Stand-in for UnityEngine.Debug: logging to standard output with the level.
using System;
using System.IO;

namespace UnityEngine
{
    public enum LogType { Error = 0, Assert = 1, Warning = 2, Log = 3, Exception = 4 }

    public static partial class Debug
    {
        static readonly object s_Lock = new object();
        internal static TextWriter Output;
        internal static event Action<LogType, string> MessageLogged;

        internal static void Write(LogType type, string text)
        {
            lock (s_Lock)
            {
                var o = Output ?? Console.Out;
                // Writes "[Level] text" to Output or standard output, unlike Unity, which logs to
                // its console and log file.
                o.WriteLine($"[{type}] {text}");
                o.Flush();
            }
            MessageLogged?.Invoke(type, text);
        }
        public static void Log(object message) => Write(LogType.Log, message?.ToString() ?? "Null");
        public static void LogWarning(object message) => Write(LogType.Warning, message?.ToString() ?? "Null");
        public static void LogError(object message) => Write(LogType.Error, message?.ToString() ?? "Null");
        public static void LogException(Exception exception) => Write(LogType.Exception, exception?.ToString() ?? "Null");
    }
}
