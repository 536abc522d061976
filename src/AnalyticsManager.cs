using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Sends the game's analytics events. Stand-in for the analytics service: each event is logged.
/// </summary>
public static class AnalyticsManager
{
    public static void TrackEvent(string eventName, Dictionary<string, object> parameters)
    {
        var text = eventName;
        if (parameters != null)
        {
            foreach (var pair in parameters)
            {
                text += " " + pair.Key + "=" + pair.Value;
            }
        }
        Debug.Log("Analytics: " + text);
    }
}
