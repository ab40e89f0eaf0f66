// Stands in for the engine's Debug log: each message is one line on standard output, marked with
// its kind.
using System;

namespace UnityEngine
{
    public static class Debug
    {
        public static void Log(object message)
        {
            Console.Out.WriteLine("[log] " + message);
        }

        public static void LogError(object message)
        {
            Console.Out.WriteLine("[error] " + message);
        }
    }
}
