// Stand-in for Unity's Animator and AnimatorStateInfo (UnityEngine): parameters are kept, nothing is animated; every state lasts 1 s and is entered with no transition.
using System.Collections.Generic;

namespace UnityEngine
{
    public class Animator : Behaviour
    {
        // Length of every state: there is no controller, so no clip decides it.
        private const float StateLength = 1f;

        // Unity starts a copy with the controller's default values, so the parameters are not copied.
        private readonly Dictionary<string, bool> m_Bools = new Dictionary<string, bool>();
        private readonly HashSet<string> m_Triggers = new HashSet<string>();

        public void SetBool(string name, bool value)
        {
            m_Bools[name] = value;
        }

        public void SetTrigger(string name)
        {
            m_Triggers.Add(name);
        }

        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
        {
            return new AnimatorStateInfo(StateLength);
        }

        // No controller, so no transition: a state set is entered at once.
        public bool IsInTransition(int layerIndex)
        {
            return false;
        }

        public AnimatorStateInfo GetNextAnimatorStateInfo(int layerIndex)
        {
            return new AnimatorStateInfo(StateLength);
        }
    }

    public struct AnimatorStateInfo
    {
        private readonly float m_Length;

        internal AnimatorStateInfo(float length)
        {
            m_Length = length;
        }

        public float length => m_Length;
    }
}
