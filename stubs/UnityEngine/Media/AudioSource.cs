// Stand-in for Unity's AudioSource and AudioClip (UnityEngine): nothing is heard; a source plays for its clip's length (or until stopped when looping).
using System;

namespace UnityEngine
{
    public class AudioSource : Behaviour
    {
        private AudioClip m_Clip;
        private float m_Volume = 1f;
        private bool m_Loop;
        [NonSerialized] private bool m_Playing;
        [NonSerialized] private bool m_Paused;
        // Sound is not slowed by Time.timeScale, so it is timed on the unscaled clock; while paused, the position reached.
        [NonSerialized] private float m_StartTime;
        [NonSerialized] private float m_PausedAt;

        public AudioClip clip
        {
            get => m_Clip;
            set => m_Clip = value;
        }

        public float volume
        {
            get => m_Volume;
            set => m_Volume = Mathf.Clamp01(value);
        }

        public bool loop
        {
            get => m_Loop;
            set => m_Loop = value;
        }

        public bool isPlaying => m_Playing && !m_Paused && m_Clip != null && isActiveAndEnabled
            && (m_Loop || Time.realtimeSinceStartup - m_StartTime < m_Clip.length);

        public void Play()
        {
            if (!isActiveAndEnabled)
            {
                Debug.LogWarning("Can not play a disabled audio source");
                return;
            }
            m_Playing = true;
            m_Paused = false;
            m_StartTime = Time.realtimeSinceStartup;
        }

        public void Stop()
        {
            m_Playing = false;
            m_Paused = false;
        }

        public void Pause()
        {
            if (m_Playing && !m_Paused)
            {
                m_Paused = true;
                m_PausedAt = Time.realtimeSinceStartup - m_StartTime;
            }
        }

        public void UnPause()
        {
            if (m_Paused)
            {
                m_Paused = false;
                m_StartTime = Time.realtimeSinceStartup - m_PausedAt;
            }
        }
    }

    public sealed class AudioClip : Object
    {
        private readonly float m_Length;

        // Not Unity API: a placeholder clip of the given length in seconds for the host program (there are no sound files).
        public AudioClip(string name, float length)
        {
            this.name = name;
            m_Length = length;
        }

        public float length => m_Length;
    }
}
