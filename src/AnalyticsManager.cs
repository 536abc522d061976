using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Sends the game's analytics events. Stand-in for the analytics service: each event is logged
/// and recorded in TrackedEvents.
/// </summary>
public static class AnalyticsManager
{
    public static List<KeyValuePair<string, Dictionary<string, object>>> TrackedEvents { get; } = new List<KeyValuePair<string, Dictionary<string, object>>>();

    public static void TrackEvent(string eventName, Dictionary<string, object> parameters)
    {
        TrackedEvents.Add(new KeyValuePair<string, Dictionary<string, object>>(eventName, parameters));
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
