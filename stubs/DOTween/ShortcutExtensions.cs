// Stand-in for DOTween (DG.Tweening): the Transform and SpriteRenderer shortcuts (DORotate,
// DOLocalMove, DOLocalRotate, DOColor); each tween stops when its target is destroyed.
using UnityEngine;

namespace DG.Tweening
{
    /// <summary>
    /// RotateMode has only Fast in this stub, unlike DOTween, which also offers FastBeyond360,
    /// WorldAxisAdd and LocalAxisAdd.
    /// </summary>
    public enum RotateMode { Fast }

    public static class ShortcutExtensions
    {
        public static Tweener DORotate(this Transform target, Vector3 endValue, float duration)
        {
            Quaternion start = Quaternion.identity, end = Quaternion.Euler(endValue);
            return DOTween.Add(new Tweener(duration, target, () => start = target.rotation,
                e => target.rotation = Quaternion.Slerp(start, end, e)));
        }

        public static Tweener DOLocalMove(this Transform target, Vector3 endValue, float duration)
        {
            Vector3 start = Vector3.zero;
            return DOTween.Add(new Tweener(duration, target, () => start = target.localPosition,
                e => target.localPosition = start + (endValue - start) * e));
        }

        /// <summary>Fast: the shortest way round to the end rotation.</summary>
        public static Tweener DOLocalRotate(this Transform target, Vector3 endValue, float duration, RotateMode mode)
        {
            Quaternion start = Quaternion.identity, end = Quaternion.Euler(endValue);
            // This stub ignores the mode argument, while DOTween reads it to choose the rotation
            // path.
            return DOTween.Add(new Tweener(duration, target, () => start = target.localRotation,
                e => target.localRotation = Quaternion.Slerp(start, end, e)));
        }

        public static Tweener DOColor(this SpriteRenderer target, Color endValue, float duration)
        {
            Color s = endValue;
            return DOTween.Add(new Tweener(duration, target, () => s = target.color,
                e => target.color = new Color(s.r + (endValue.r - s.r) * e, s.g + (endValue.g - s.g) * e,
                    s.b + (endValue.b - s.b) * e, s.a + (endValue.a - s.a) * e)));
        }
    }
}
