// Stand-in for DOTween's TweenSettingsExtensions (DG.Tweening): ease, loops and callbacks set in a chain.
namespace DG.Tweening
{
    public static class TweenSettingsExtensions
    {
        public static T SetEase<T>(this T t, Ease ease) where T : Tween
        {
            t.m_Ease = ease;
            return t;
        }

        // Number of loops (each restarts from the start value); -1 loops for ever.
        public static T SetLoops<T>(this T t, int loops) where T : Tween
        {
            t.m_Loops = loops;
            return t;
        }

        public static T OnPlay<T>(this T t, TweenCallback action) where T : Tween
        {
            t.m_OnPlay = action;
            return t;
        }

        public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween
        {
            t.onComplete = action;
            return t;
        }

        public static T OnKill<T>(this T t, TweenCallback action) where T : Tween
        {
            t.onKill = action;
            return t;
        }
    }

    // DOTween's TweenExtensions: Kill is an extension, so it may be called on a tween that is null.
    public static class TweenExtensions
    {
        // Stops the tween and calls onKill; with complete, first sets the end value and calls onComplete.
        public static void Kill(this Tween t, bool complete = false)
        {
            if (t != null)
            {
                t.DoKill(complete);
            }
        }
    }
}
