// Stand-in for the InControl asset's Logger, LogMessage and LogMessageType (outside code): InControl's own log, which
// the game may forward to Unity's.
using System;

namespace InControl
{
    public enum LogMessageType
    {
        Info,
        Warning,
        Error
    }

    public struct LogMessage
    {
        public string text;
        public LogMessageType type;
    }

    public static class Logger
    {
        public static event Action<LogMessage> OnLogMessage;

        public static void LogInfo(string text)
        {
            Log(text, LogMessageType.Info);
        }

        static void Log(string text, LogMessageType type)
        {
            if (OnLogMessage != null)
            {
                OnLogMessage(new LogMessage { text = text, type = type });
            }
        }
    }
}
