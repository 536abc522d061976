/*
 * Carries a target Transform and a bool, both set at construction, as one message for
 * MessagesManager listeners.
 */
using Assets.Scripts.Utils.MessagesSystem;
using UnityEngine;

namespace Assets.Scripts.Events
{
    public class SetActiveRagdollMessage : IMessageParameter
    {
        public Transform Target;
        public bool Value;

        public SetActiveRagdollMessage(Transform target, bool value)
        {
            Target = target;
            Value = value;
        }
    }
}
