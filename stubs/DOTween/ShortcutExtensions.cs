// Stand-in for DOTween's ShortcutExtensions (DG.Tweening): tweens of a Transform's position, rotation and scale.
using DG.Tweening.Core;
using DG.Tweening.Plugins.Options;
using UnityEngine;

namespace DG.Tweening
{
    public static class ShortcutExtensions
    {
        public static TweenerCore<Vector3, Vector3, VectorOptions> DOScale(this Transform target, float endValue, float duration)
        {
            return DOScale(target, new Vector3(endValue, endValue, endValue), duration);
        }

        public static TweenerCore<Vector3, Vector3, VectorOptions> DOScale(this Transform target, Vector3 endValue, float duration)
        {
            var start = Vector3.zero;
            return new TweenerCore<Vector3, Vector3, VectorOptions>(target, duration,
                () => start = target.localScale,
                t => target.localScale = start + (endValue - start) * t);
        }

        public static TweenerCore<Vector3, Vector3, VectorOptions> DOScaleX(this Transform target, float endValue, float duration)
        {
            var start = 0f;
            return new TweenerCore<Vector3, Vector3, VectorOptions>(target, duration,
                () => start = target.localScale.x,
                t =>
                {
                    var scale = target.localScale;
                    scale.x = start + (endValue - start) * t;
                    target.localScale = scale;
                });
        }

        /// <summary>
        /// DOTween's DOLocalMove and DOLocalMoveY also take an optional snapping flag; this stub
        /// has neither, so values are never rounded.
        /// </summary>
        public static TweenerCore<Vector3, Vector3, VectorOptions> DOLocalMove(this Transform target, Vector3 endValue, float duration)
        {
            var start = Vector3.zero;
            return new TweenerCore<Vector3, Vector3, VectorOptions>(target, duration,
                () => start = target.localPosition,
                t => target.localPosition = start + (endValue - start) * t);
        }

        public static TweenerCore<Vector3, Vector3, VectorOptions> DOLocalMoveY(this Transform target, float endValue, float duration)
        {
            var start = 0f;
            return new TweenerCore<Vector3, Vector3, VectorOptions>(target, duration,
                () => start = target.localPosition.y,
                t =>
                {
                    var position = target.localPosition;
                    position.y = start + (endValue - start) * t;
                    target.localPosition = position;
                });
        }

        // Turns the world rotation to the given Euler angles.
        public static TweenerCore<Quaternion, Vector3, QuaternionOptions> DORotate(this Transform target, Vector3 endValue, float duration, RotateMode mode = RotateMode.Fast)
        {
            var start = Vector3.zero;
            var change = Vector3.zero;
            return new TweenerCore<Quaternion, Vector3, QuaternionOptions>(target, duration,
                () =>
                {
                    start = target.eulerAngles;
                    change = endValue - start;
                    if (mode == RotateMode.Fast)
                    {
                        change = new Vector3(Shortest(change.x), Shortest(change.y), Shortest(change.z));
                    }
                },
                t => target.rotation = Quaternion.Euler(start + change * t));
        }

        private static float Shortest(float angle)
        {
            angle %= 360f;
            if (angle > 180f)
            {
                angle -= 360f;
            }
            else if (angle < -180f)
            {
                angle += 360f;
            }
            return angle;
        }
    }
}
