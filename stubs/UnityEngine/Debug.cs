// Stand-in for Unity's Debug and Gizmos: log lines go to the console; errors are also kept for the host.
using System;

namespace UnityEngine
{
    public static class Debug
    {
        public static void Log(object message) { if (Host.logToConsole) Console.WriteLine(message); }
        public static void Log(object message, Object context) => Log(message);
        public static void LogWarning(object message) => Log(message);
        public static void LogError(object message) => Host.LogError(message?.ToString());
        public static void LogError(object message, Object context) => LogError(message);
        public static void LogException(Exception exception) => Host.LogError(exception?.ToString());
        public static void DrawLine(Vector3 start, Vector3 end, Color color, float duration = 0f) { }
    }

    public static class Gizmos
    {
        public static Color color { get; set; } = Color.white;
        public static void DrawCube(Vector3 center, Vector3 size) { }
    }
}
