using System;
using System.Collections.Generic;
using UnityEngine;

namespace UnityNotifications
{
    /// <summary>
    /// Schedules the game's local notifications. Stand-in for the device's notification service:
    /// each notification is logged and recorded in SentNotifications.
    /// </summary>
    public static class GameNotificationsManagerWrapper
    {
        public static List<(string Title, string Body, DateTime DeliveryTime)> SentNotifications { get; } = new List<(string Title, string Body, DateTime DeliveryTime)>();

        public static void SendNotification(string title, string body, DateTime deliveryTime)
        {
            SentNotifications.Add((title, body, deliveryTime));
            Debug.Log($"Notification at {deliveryTime:u}: {title}: {body}");
        }
    }
}
