// Stand-in for UnityEngine (Unity engine API): Debug logging, kept in EngineHost.Log and written to the console.
using System;

namespace UnityEngine
{
    public sealed class Debug
    {
        public static void Log(object message) { Write(LogType.Log, message?.ToString() ?? "Null"); }

        public static void LogWarning(object message) { Write(LogType.Warning, message?.ToString() ?? "Null"); }

        public static void LogError(object message) { Write(LogType.Error, message?.ToString() ?? "Null"); }

        public static void LogException(Exception exception) { Write(LogType.Exception, exception.GetType().Name + ": " + exception.Message, exception.StackTrace); }

        static void Write(LogType type, string message, string stackTrace = null)
        {
            string line = type == LogType.Log ? message : type + ": " + message;
            EngineHost.Log.Add(line);
            Console.Out.WriteLine(line);
            if (inCallback || Application.logCallback == null) return;
            inCallback = true;      // a callback that logs again is not called back again
            try { Application.logCallback(message, stackTrace ?? "", type); }
            finally { inCallback = false; }
        }

        static bool inCallback;
    }
}
