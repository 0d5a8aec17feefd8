// Stand-in for UnityEngine.Debug: log lines go to the console; drawing calls draw nothing.
using System;

namespace UnityEngine
{
    public static class Debug
    {
        public static void Log(object message) => Console.Out.WriteLine(message);
        /// <summary>
        /// The context object is ignored here, unlike Unity, which links the logged message to it.
        /// </summary>
        public static void Log(object message, Object context) => Log(message);
        public static void LogWarning(object message) => Console.Out.WriteLine("Warning: " + message);
        public static void LogWarning(object message, Object context) => LogWarning(message);
        public static void LogError(object message) => Console.Out.WriteLine("Error: " + message);
        public static void LogError(object message, Object context) => LogError(message);
        public static void LogException(Exception e) { EngineHost.Errors.Add(e); Console.Out.WriteLine("Exception: " + e); }
        public static void DrawLine(Vector3 start, Vector3 end) { }
        public static void DrawLine(Vector3 start, Vector3 end, Color color) { }
        public static void DrawLine(Vector3 start, Vector3 end, Color color, float duration) { }
        public static void DrawRay(Vector3 start, Vector3 dir) { }
        public static void DrawRay(Vector3 start, Vector3 dir, Color color) { }
        public static void DrawRay(Vector3 start, Vector3 dir, Color color, float duration) { }
    }
}
