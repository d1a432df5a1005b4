// Stand-in for DOTween's ShortcutExtensions: the DO... tweens of a Transform (local move, scale,
// local rotation, local jump), each with the transform as its target (so DOTween.Kill(transform)
// finds it).
using DG.Tweening.Core;
using UnityEngine;

namespace DG.Tweening
{
    /// <summary>
    /// Builds each shortcut as a DOTween.To tween with the transform as its target. The rotate and
    /// jump shortcuts tween a 0-to-1 fraction and read the start pose inside the getter. In
    /// DOTween, DOLocalJump returns a Sequence of eased up-and-down hops. In this stub it is one
    /// Linear Tweener whose height follows an absolute sine.
    /// </summary>
    public static class ShortcutExtensions
    {
        public static Tweener DOLocalMove(this Transform target, Vector3 endValue, float duration)
        {
            return Targeted(DOTween.To(() => target.localPosition, x => target.localPosition = x, endValue, duration), target);
        }

        public static Tweener DOLocalMoveX(this Transform target, float endValue, float duration)
        {
            return Targeted(DOTween.To(() => target.localPosition.x, x => target.localPosition = new Vector3(x, target.localPosition.y, target.localPosition.z), endValue, duration), target);
        }

        public static Tweener DOLocalMoveY(this Transform target, float endValue, float duration, bool snapping = false)
        {
            return Targeted(DOTween.To(() => target.localPosition.y, y => target.localPosition = new Vector3(target.localPosition.x, snapping ? Mathf.Round(y) : y, target.localPosition.z), endValue, duration), target);
        }

        public static Tweener DOScale(this Transform target, float endValue, float duration)
        {
            return Targeted(DOTween.To(() => target.localScale, x => target.localScale = x, new Vector3(endValue, endValue, endValue), duration), target);
        }

        public static Tweener DOScaleX(this Transform target, float endValue, float duration)
        {
            return Targeted(DOTween.To(() => target.localScale.x, x => target.localScale = new Vector3(x, target.localScale.y, target.localScale.z), endValue, duration), target);
        }

        public static Tweener DOScaleY(this Transform target, float endValue, float duration)
        {
            return Targeted(DOTween.To(() => target.localScale.y, y => target.localScale = new Vector3(target.localScale.x, y, target.localScale.z), endValue, duration), target);
        }

        public static Tweener DOScaleZ(this Transform target, float endValue, float duration)
        {
            return Targeted(DOTween.To(() => target.localScale.z, z => target.localScale = new Vector3(target.localScale.x, target.localScale.y, z), endValue, duration), target);
        }

        /// <summary>Turns the local rotation to the given euler angles the shortest way round.</summary>
        public static Tweener DOLocalRotate(this Transform target, Vector3 endValue, float duration, RotateMode mode = RotateMode.Fast)
        {
            Quaternion from = Quaternion.identity;
            Quaternion to = Quaternion.Euler(endValue);
            return Targeted(DOTween.To(() =>
            {
                from = target.localRotation;
                return 0f;
            }, x => target.localRotation = Quaternion.SlerpUnclamped(from, to, x), 1f, duration), target);
        }

        /// <summary>
        /// Moves to endValue while hopping numJumps times, each hop jumpPower high above the
        /// straight path.
        /// </summary>
        public static Tweener DOLocalJump(this Transform target, Vector3 endValue, float jumpPower, int numJumps, float duration)
        {
            Vector3 from = Vector3.zero;
            int jumps = numJumps < 1 ? 1 : numJumps;
            TweenerCore<float> t = DOTween.To(() =>
            {
                from = target.localPosition;
                return 0f;
            }, x =>
            {
                Vector3 p = from + (endValue - from) * x;
                p.y += jumpPower * Mathf.Abs(Mathf.Sin(x * jumps * Mathf.PI));
                target.localPosition = p;
            }, 1f, duration);
            t.ease = Ease.Linear;
            return Targeted(t, target);
        }

        static Tweener Targeted<T>(TweenerCore<T> t, Transform target)
        {
            t.target = target;
            return t;
        }
    }
}
