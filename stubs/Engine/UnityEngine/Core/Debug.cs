// Stand-in for the Unity engine's Debug (outside code): the log goes to the console.
using System;

namespace UnityEngine
{
    public enum LogType
    {
        Error = 0,
        Warning = 2,
        Log = 3,
        Exception = 4
    }

    public static class Debug
    {
        /// <summary>
        /// Always false in this stub; Unity gives true in the Editor and in development builds.
        /// </summary>
        public static bool isDebugBuild
        {
            get { return false; }
        }

        public static void Log(object message)
        {
            EngineHost.WriteLog(LogType.Log, message);
        }

        public static void Log(object message, Object context)
        {
            EngineHost.WriteLog(LogType.Log, message);
        }

        public static void LogWarning(object message)
        {
            EngineHost.WriteLog(LogType.Warning, message);
        }

        public static void LogWarning(object message, Object context)
        {
            EngineHost.WriteLog(LogType.Warning, message);
        }

        public static void LogError(object message)
        {
            EngineHost.WriteLog(LogType.Error, message);
        }

        public static void LogError(object message, Object context)
        {
            EngineHost.WriteLog(LogType.Error, message);
        }

        public static void LogException(Exception exception)
        {
            EngineHost.WriteLog(LogType.Exception, exception);
        }
    }
}
