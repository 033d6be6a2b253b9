// Stands in for UnityEngine.Debug: log lines printed to Engine.Output (errors and exceptions marked as such).
using System;

namespace UnityEngine
{
    public static class Debug
    {
        public static void Log(object message)
        {
            Engine.Output.WriteLine(message);
        }

        public static void LogWarning(object message)
        {
            Engine.Output.WriteLine("Warning: " + message);
        }

        public static void LogError(object message)
        {
            Engine.Output.WriteLine("Error: " + message);
        }

        public static void LogException(Exception exception)
        {
            Engine.Output.WriteLine("Exception: " + exception);
        }
    }
}
