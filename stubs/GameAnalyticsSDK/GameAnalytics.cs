// Stand-in for the GameAnalytics Unity SDK (GameAnalyticsSDK.GameAnalytics, GAProgressionStatus): prints each event and keeps it in `events`.
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;

namespace GameAnalyticsSDK;

public enum GAProgressionStatus
{
    Undefined,
    Start,
    Complete,
    Fail
}

public class GameAnalytics : MonoBehaviour
{
    public static List<string> events = new List<string>();

    /// <summary>
    /// Events go only to this list and the log; the real SDK sends them on to the GameAnalytics
    /// servers.
    /// </summary>
    static void Send(string text)
    {
        events.Add(text);
        Debug.Log("Analytics: " + text);
    }

    public static void NewDesignEvent(string eventName) => Send("design " + eventName);

    public static void NewDesignEvent(string eventName, float eventValue) =>
        Send("design " + eventName + " = " + eventValue.ToString(CultureInfo.InvariantCulture));

    public static void NewProgressionEvent(GAProgressionStatus status, string progression01, string progression02) =>
        Send("progression " + status + " " + progression01 + " " + progression02);

    public static void NewProgressionEvent(GAProgressionStatus status, string progression01, string progression02, int score) =>
        Send("progression " + status + " " + progression01 + " " + progression02 + " score " + score);
}
