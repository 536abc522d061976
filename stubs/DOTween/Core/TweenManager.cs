// Part of the DOTween stand-in (DG.Tweening.Core): runs the live tweens each frame after the scripts' Update, on scaled time.
using System.Collections.Generic;
using UnityEngine;

namespace DG.Tweening.Core
{
    internal static class TweenManager
    {
        private static readonly List<Tween> s_Tweens = new List<Tween>();

        static TweenManager()
        {
            EngineHost.AfterUpdate += Update;
            EngineHost.Cleared += s_Tweens.Clear;
        }

        internal static void Add(Tween tween)
        {
            s_Tweens.Add(tween);
        }

        // Tweens made during this pass (in callbacks) start on the next frame. A tween whose target was destroyed
        // is dropped without callbacks.
        private static void Update()
        {
            var deltaTime = Time.deltaTime;
            foreach (var tween in s_Tweens.ToArray())
            {
                if (!tween.m_Active)
                {
                    continue;
                }
                if (!tween.m_Target)
                {
                    tween.m_Active = false;
                    continue;
                }
                tween.Advance(deltaTime);
            }
            s_Tweens.RemoveAll(t => !t.m_Active);
        }
    }
}
