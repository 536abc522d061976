// Stand-in for DOTween's UI module (DG.Tweening): tweens of CanvasGroup alpha, Graphic colour and RectTransform anchored position.
using DG.Tweening.Core;
using DG.Tweening.Plugins.Options;
using UnityEngine;
using UnityEngine.UI;

namespace DG.Tweening
{
    public static class DOTweenModuleUI
    {
        public static TweenerCore<float, float, FloatOptions> DOFade(this CanvasGroup target, float endValue, float duration)
        {
            var start = 0f;
            return new TweenerCore<float, float, FloatOptions>(target, duration,
                () => start = target.alpha,
                t => target.alpha = start + (endValue - start) * t);
        }

        public static TweenerCore<Color, Color, ColorOptions> DOColor(this Graphic target, Color endValue, float duration)
        {
            var start = Color.white;
            return new TweenerCore<Color, Color, ColorOptions>(target, duration,
                () => start = target.color,
                t => target.color = ColorTween.Lerp(start, endValue, t));
        }

        /// <summary>
        /// DOTween's DOAnchorPosX also takes an optional snapping flag; this stub has none and
        /// never rounds.
        /// </summary>
        public static TweenerCore<Vector2, Vector2, VectorOptions> DOAnchorPosX(this RectTransform target, float endValue, float duration)
        {
            var start = 0f;
            return new TweenerCore<Vector2, Vector2, VectorOptions>(target, duration,
                () => start = target.anchoredPosition.x,
                t =>
                {
                    var position = target.anchoredPosition;
                    position.x = start + (endValue - start) * t;
                    target.anchoredPosition = position;
                });
        }
    }

    internal static class ColorTween
    {
        internal static Color Lerp(Color a, Color b, float t)
        {
            return new Color(a.r + (b.r - a.r) * t, a.g + (b.g - a.g) * t, a.b + (b.b - a.b) * t, a.a + (b.a - a.a) * t);
        }
    }
}
