// Stand-in for DOTween's Tween, Tweener and TweenCallback (DG.Tweening): an animated value with loops, ease and callbacks.
using System;

namespace DG.Tweening
{
    public delegate void TweenCallback();

    public abstract class Tween
    {
        internal TweenCallback m_OnPlay;
        public TweenCallback onComplete;
        public TweenCallback onKill;

        internal UnityEngine.Object m_Target;
        internal float m_Duration;
        internal int m_Loops = 1;
        internal Ease m_Ease = Ease.OutQuad;
        internal float m_Position;
        internal bool m_Started;
        internal bool m_Active = true;

        internal Tween(UnityEngine.Object target, float duration)
        {
            m_Target = target;
            m_Duration = duration;
        }

        // Reads the start value (when the tween starts, not when it is made).
        internal abstract void Startup();

        // Sets the value for the eased share of one loop (0 start, 1 end).
        internal abstract void Apply(float eased);

        // Stops the tween and calls onKill; with complete, first sets the end value and calls onComplete (not for
        // infinite loops). A killed tween stays dead.
        internal void DoKill(bool complete)
        {
            if (!m_Active)
            {
                return;
            }
            if (complete && m_Loops >= 0 && m_Target)
            {
                if (!m_Started)
                {
                    m_Started = true;
                    Startup();
                }
                Apply(1f);
                Call(onComplete);
                if (!m_Active)
                {
                    return;
                }
            }
            m_Active = false;
            Call(onKill);
        }

        internal void Advance(float deltaTime)
        {
            if (!m_Started)
            {
                m_Started = true;
                Startup();
                Call(m_OnPlay);
                if (!m_Active || !m_Target)
                {
                    return;
                }
            }
            m_Position += deltaTime;
            var loops = m_Loops == 0 ? 1 : m_Loops;
            if (m_Duration <= 0f || (loops > 0 && m_Position >= m_Duration * loops))
            {
                Complete();
                return;
            }
            var inLoop = m_Position % m_Duration / m_Duration;
            Apply(EaseCurves.Evaluate(m_Ease, inLoop));
        }

        private void Complete()
        {
            Apply(1f);
            Call(onComplete);
            if (m_Active)
            {
                m_Active = false;
                Call(onKill);
            }
        }

        // As DOTween's safe mode: an error in a callback is logged and does not stop the other tweens.
        private static void Call(TweenCallback callback)
        {
            if (callback == null)
            {
                return;
            }
            try
            {
                callback();
            }
            catch (Exception e)
            {
                UnityEngine.Debug.LogException(e);
            }
        }
    }

    public abstract class Tweener : Tween
    {
        internal Tweener(UnityEngine.Object target, float duration) : base(target, duration)
        {
        }
    }
}
