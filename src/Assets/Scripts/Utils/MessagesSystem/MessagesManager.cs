/*
 * Static publish/subscribe hub. Listeners register with StartListening. SendMessage calls
 * OnMessage on each registered listener in registration order, and StopListening removes one. The
 * listener list is static and shared by the whole process, so a listener that never unregisters
 * keeps receiving every message.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Assets.Scripts.Utils.MessagesSystem
{
    public static class MessagesManager
    {
        private static List<IMessageListener> _registeredListeners = new List<IMessageListener>();

        public static void SendMessage(IMessageParameter parameter)
        {
            // The loop reads the live Count on each pass, so a listener added by an OnMessage call
            // during dispatch also receives the current message.
            for (int i = 0; i < _registeredListeners.Count; i++)
            {
                var currentRegisteredListener = _registeredListeners[i];

                // Null entries are skipped rather than removed, so a null registered through
                // StartListening stays in the list.
                if(currentRegisteredListener != null)
                {
                    currentRegisteredListener.OnMessage(parameter);
                }
            }
        }

        public static void StartListening(IMessageListener listener)
        {
            // A duplicate registration only logs a warning, so each listener is called at most
            // once per message.
            if(!IsContains(listener))
            {
                _registeredListeners.Add(listener);
            }
            else
            {
                Debug.LogWarning("MessagesManager already contains this listener!");
            }
        }

        public static void StopListening(IMessageListener listener)
        {
            // Unregistering a listener that was never registered does nothing.
            if(IsContains(listener))
            {
                _registeredListeners.Remove(listener);
            }
        }

        private static bool IsContains(IMessageListener item)
        {
            return _registeredListeners.Contains(item);
        }
    }
}
