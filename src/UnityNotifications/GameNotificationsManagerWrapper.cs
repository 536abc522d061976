using System;
using UnityEngine;

namespace UnityNotifications
{
    /// <summary>
    /// Schedules the game's local notifications. Stand-in for the device's notification service:
    /// each notification is logged.
    /// </summary>
    public static class GameNotificationsManagerWrapper
    {
        public static void SendNotification(string title, string body, DateTime deliveryTime)
        {
            Debug.Log($"Notification at {deliveryTime:u}: {title}: {body}");
        }
    }
}
