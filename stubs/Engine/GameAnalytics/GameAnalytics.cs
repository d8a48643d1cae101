// Stand-in for the GameAnalytics SDK (outside code): analytics is a service this machine can't reach, so design events
// are written to the log as "[GameAnalytics] design event: <id>" (and " value: <v>").
using System.Globalization;
using UnityEngine;

namespace GameAnalyticsSDK
{
    public static class GameAnalytics
    {
        public const string LogPrefix = "[GameAnalytics] design event: ";

        public static void NewDesignEvent(string eventName)
        {
            Debug.Log(LogPrefix + eventName);
        }

        public static void NewDesignEvent(string eventName, float eventValue)
        {
            Debug.Log(LogPrefix + eventName + " value: " + eventValue.ToString(CultureInfo.InvariantCulture));
        }
    }
}
