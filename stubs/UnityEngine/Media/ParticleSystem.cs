// Stand-in for Unity's ParticleSystem (UnityEngine): no particles, only the main module's timing and whether it plays.
using System;

namespace UnityEngine
{
    public class ParticleSystem : Component
    {
        // Unity's defaults for a new system.
        private float m_Duration = 5f;
        private MinMaxCurve m_StartLifetime = new MinMaxCurve(5f);
        [NonSerialized] private bool m_Played;
        [NonSerialized] private float m_StartTime;

        public MainModule main => new MainModule(this);

        // A system plays while it emits (its duration) and until its last particle dies (start lifetime).
        public bool isPlaying => m_Played && Time.time - m_StartTime < m_Duration + m_StartLifetime.constantMax;

        public void Play()
        {
            m_Played = true;
            m_StartTime = Time.time;
        }

        public struct MainModule
        {
            private readonly ParticleSystem m_System;

            internal MainModule(ParticleSystem system)
            {
                m_System = system;
            }

            public float duration
            {
                get => m_System.m_Duration;
                set => m_System.m_Duration = value;
            }

            public MinMaxCurve startLifetime
            {
                get => m_System.m_StartLifetime;
                set => m_System.m_StartLifetime = value;
            }
        }

        public struct MinMaxCurve
        {
            private float m_ConstantMax;

            public MinMaxCurve(float constant)
            {
                m_ConstantMax = constant;
            }

            public float constantMax
            {
                get => m_ConstantMax;
                set => m_ConstantMax = value;
            }
        }
    }
}
