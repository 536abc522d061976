// Stand-in for Unity's legacy Animation and AnimationClip (UnityEngine): Play starts the default clip, which plays for its length in game time.
using System;

namespace UnityEngine
{
    public class Animation : Behaviour
    {
        private AnimationClip m_Clip;
        [NonSerialized] private bool m_Playing;
        [NonSerialized] private float m_StartTime;

        // The default clip, the one Play() plays.
        public AnimationClip clip
        {
            get => m_Clip;
            set => m_Clip = value;
        }

        public bool isPlaying => m_Playing && m_Clip != null && Time.time - m_StartTime < m_Clip.length;

        public bool Play()
        {
            if (m_Clip == null)
            {
                return false;
            }
            m_Playing = true;
            m_StartTime = Time.time;
            return true;
        }

        public void Stop()
        {
            m_Playing = false;
        }
    }

    public sealed class AnimationClip : Object
    {
        private readonly float m_Length;

        // Not Unity API: a placeholder clip of the given length for the host program (there is no art).
        public AnimationClip(string name, float length)
        {
            this.name = name;
            m_Length = length;
        }

        public float length => m_Length;
    }
}
