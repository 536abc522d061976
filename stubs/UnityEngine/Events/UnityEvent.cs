// Stand-in for Unity's UnityEvent and UnityAction (UnityEngine.Events): listeners added at run time, called in order.
using System;
using System.Collections.Generic;

namespace UnityEngine.Events
{
    public delegate void UnityAction();

    [Serializable]
    public class UnityEvent
    {
        // Run-time listeners are not serialized, so Instantiate does not copy them.
        [NonSerialized]
        private readonly List<UnityAction> m_Calls = new List<UnityAction>();

        // Calls set in the scene (the inspector's list): RemoveAllListeners leaves them in place.
        [NonSerialized]
        private readonly List<UnityAction> m_PersistentCalls = new List<UnityAction>();

        // Not Unity API: how the host program sets a call in the scene, as the inspector does.
        public void AddPersistentListener(UnityAction call)
        {
            m_PersistentCalls.Add(call);
        }

        public void AddListener(UnityAction call)
        {
            m_Calls.Add(call);
        }

        public void RemoveListener(UnityAction call)
        {
            m_Calls.RemoveAll(c => c.Equals(call));
        }

        public void RemoveAllListeners()
        {
            m_Calls.Clear();
        }

        // Listeners added or removed while the event runs take effect from the next Invoke.
        public void Invoke()
        {
            foreach (var call in m_PersistentCalls.ToArray())
            {
                call();
            }
            foreach (var call in m_Calls.ToArray())
            {
                call();
            }
        }
    }
}
