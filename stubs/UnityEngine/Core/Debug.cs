// Stand-in for UnityEngine.Debug (Unity engine; Unity can't run here): messages go to standard error
// (plain logs only when GAME_VERBOSE is set) and to Application.logMessageReceived.
using System;

namespace UnityEngine
{
    public static class Debug
    {
        private static readonly bool verbose = !string.IsNullOrEmpty(Environment.GetEnvironmentVariable("GAME_VERBOSE"));

        /// <summary>Exceptions logged since the start (a test can check that a job ran without one).</summary>
        public static int ExceptionCount { get; private set; }

        private static void Write(LogType type, string message, string stackTrace)
        {
            if (verbose || type != LogType.Log)
                Console.Error.WriteLine("[" + type + "] " + message + (type == LogType.Exception ? Environment.NewLine + stackTrace : ""));
            Application.Logged(message, stackTrace ?? "", type);
        }

        public static void Log(object message) => Write(LogType.Log, message?.ToString() ?? "Null", null);

        public static void LogWarning(object message) => Write(LogType.Warning, message?.ToString() ?? "Null", null);

        public static void LogError(object message) => Write(LogType.Error, message?.ToString() ?? "Null", null);

        public static void LogException(Exception exception)
        {
            ExceptionCount++;
            Write(LogType.Exception, exception.GetType().Name + ": " + exception.Message, exception.StackTrace);
        }

        public static void DrawRay(Vector3 start, Vector3 dir, Color color, float duration = 0f)
        {
        }
    }
}
