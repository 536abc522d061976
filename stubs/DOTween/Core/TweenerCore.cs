// Stand-in for DOTween's TweenerCore (DG.Tweening.Core): the tweener type that the shortcut methods return.
using System;

namespace DG.Tweening.Core
{
    public class TweenerCore<T1, T2, TPlugOptions> : Tweener where TPlugOptions : struct
    {
        private readonly Action m_Startup;
        private readonly Action<float> m_Apply;

        internal TweenerCore(UnityEngine.Object target, float duration, Action startup, Action<float> apply) : base(target, duration)
        {
            m_Startup = startup;
            m_Apply = apply;
            TweenManager.Add(this);
        }

        internal override void Startup()
        {
            m_Startup();
        }

        internal override void Apply(float eased)
        {
            m_Apply(eased);
        }
    }
}
