// Stand-in for DOTween's Ease and RotateMode (DG.Tweening): the ease curves and rotation modes the game uses.
using System;

namespace DG.Tweening
{
    // Values as DOTween numbers them. Unset means DOTween's default ease, OutQuad.
    public enum Ease
    {
        Unset = 0,
        Linear = 1,
        OutQuad = 6,
        InCubic = 8,
        OutCubic = 9,
    }

    public enum RotateMode
    {
        // The shortest way to the end angles (never more than 180 degrees on an axis).
        Fast = 0,
        // From the start angles to the end angles as given, so it may turn more than a full circle.
        FastBeyond360 = 1,
    }

    internal static class EaseCurves
    {
        internal static float Evaluate(Ease ease, float t)
        {
            switch (ease)
            {
                case Ease.Linear:
                    return t;
                case Ease.InCubic:
                    return t * t * t;
                case Ease.OutCubic:
                    t -= 1f;
                    return t * t * t + 1f;
                case Ease.Unset:
                case Ease.OutQuad:
                    return -t * (t - 2f);
                default:
                    throw new ArgumentOutOfRangeException(nameof(ease), ease, "ease not in the stand-in");
            }
        }
    }
}
