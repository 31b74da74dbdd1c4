// Stand-in for Unity's Debug: log lines go to the console; drawing calls do nothing.
using System;

namespace UnityEngine
{
    public static class Debug
    {
        /// <summary>How many errors and exceptions have been logged since the start (the tests read it).</summary>
        public static int ErrorCount { get; private set; }

        /// <summary>Every logged line also goes here when set (the tests read the log).</summary>
        public static Action<string> Listener;

        public static bool isDebugBuild { get { return true; } }

        static void Write(string kind, object message)
        {
            string line = kind + (message == null ? "Null" : message.ToString());
            Console.WriteLine(line);
            Listener?.Invoke(line);
        }

        public static void Log(object message) { Write("", message); }
        public static void Log(object message, Object context) { Log(message); }
        public static void LogWarning(object message) { Write("Warning: ", message); }
        public static void LogWarning(object message, Object context) { LogWarning(message); }
        public static void LogError(object message) { ErrorCount++; Write("Error: ", message); }
        public static void LogError(object message, Object context) { LogError(message); }
        public static void LogException(Exception exception) { ErrorCount++; Write("Exception: ", exception); }
        public static void DebugBreak() { }
        public static void Break() { }
        public static void DrawLine(Vector3 start, Vector3 end) { }
        public static void DrawLine(Vector3 start, Vector3 end, Color color) { }
        public static void DrawLine(Vector3 start, Vector3 end, Color color, float duration) { }
        public static void DrawLine(Vector3 start, Vector3 end, Color color, float duration, bool depthTest) { }
        public static void DrawRay(Vector3 start, Vector3 dir) { }
        public static void DrawRay(Vector3 start, Vector3 dir, Color color) { }
        public static void DrawRay(Vector3 start, Vector3 dir, Color color, float duration) { }
    }
}
