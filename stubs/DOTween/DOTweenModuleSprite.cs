// Stand-in for DOTween's sprite module (DG.Tweening): tweens of a SpriteRenderer's colour and alpha.
using DG.Tweening.Core;
using DG.Tweening.Plugins.Options;
using UnityEngine;

namespace DG.Tweening
{
    public static class DOTweenModuleSprite
    {
        public static TweenerCore<Color, Color, ColorOptions> DOColor(this SpriteRenderer target, Color endValue, float duration)
        {
            var start = Color.white;
            return new TweenerCore<Color, Color, ColorOptions>(target, duration,
                () => start = target.color,
                t => target.color = ColorTween.Lerp(start, endValue, t));
        }

        // Only the alpha changes; the colour channels stay as they are during the tween.
        public static TweenerCore<Color, Color, ColorOptions> DOFade(this SpriteRenderer target, float endValue, float duration)
        {
            var start = 0f;
            return new TweenerCore<Color, Color, ColorOptions>(target, duration,
                () => start = target.color.a,
                t =>
                {
                    var color = target.color;
                    color.a = start + (endValue - start) * t;
                    target.color = color;
                });
        }
    }
}
