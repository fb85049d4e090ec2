// Stand-in for DOTween's ShortcutExtensions: the tweens of a Transform, Camera and Material that
// the game starts, and the control of every tween of one target (DOKill, DOComplete, DOPause).
using UnityEngine;

namespace DG.Tweening
{
    public static class ShortcutExtensions
    {
        public static Tweener DOScale(this Transform target, Vector3 endValue, float duration)
        {
            return Tweening.To(target, duration, () => target.localScale, v => target.localScale = v, endValue, Vector3.LerpUnclamped);
        }

        public static Tweener DOScale(this Transform target, float endValue, float duration)
        {
            return DOScale(target, new Vector3(endValue, endValue, endValue), duration);
        }

        public static Tweener DOScaleX(this Transform target, float endValue, float duration)
        {
            return Tweening.To(target, duration, () => target.localScale.x, v => target.localScale = new Vector3(v, target.localScale.y, target.localScale.z), endValue, Tweening.Lerp);
        }

        public static Tweener DOScaleY(this Transform target, float endValue, float duration)
        {
            return Tweening.To(target, duration, () => target.localScale.y, v => target.localScale = new Vector3(target.localScale.x, v, target.localScale.z), endValue, Tweening.Lerp);
        }

        /// <summary>
        /// Unlike the real shortcuts, DOMove, DOMoveY and DOLocalMove here take no snapping
        /// argument, so positions are never rounded.
        /// </summary>
        public static Tweener DOMove(this Transform target, Vector3 endValue, float duration)
        {
            return Tweening.To(target, duration, () => target.position, v => target.position = v, endValue, Vector3.LerpUnclamped);
        }

        public static Tweener DOMoveY(this Transform target, float endValue, float duration)
        {
            return Tweening.To(target, duration, () => target.position.y, v => target.position = new Vector3(target.position.x, v, target.position.z), endValue, Tweening.Lerp);
        }

        public static Tweener DOLocalMove(this Transform target, Vector3 endValue, float duration)
        {
            return Tweening.To(target, duration, () => target.localPosition, v => target.localPosition = v, endValue, Vector3.LerpUnclamped);
        }

        public static Tweener DOLocalMoveX(this Transform target, float endValue, float duration, bool snapping = false)
        {
            return Tweening.To(target, duration, () => target.localPosition.x, v => target.localPosition = new Vector3(Snap(v, snapping), target.localPosition.y, target.localPosition.z), endValue, Tweening.Lerp);
        }

        public static Tweener DOLocalMoveY(this Transform target, float endValue, float duration, bool snapping = false)
        {
            return Tweening.To(target, duration, () => target.localPosition.y, v => target.localPosition = new Vector3(target.localPosition.x, Snap(v, snapping), target.localPosition.z), endValue, Tweening.Lerp);
        }

        public static Tweener DORotate(this Transform target, Vector3 endValue, float duration, RotateMode mode = RotateMode.Fast)
        {
            return Tweening.Rotate(target, duration, () => target.eulerAngles, v => target.eulerAngles = v, endValue);
        }

        public static Tweener DOLocalRotate(this Transform target, Vector3 endValue, float duration, RotateMode mode = RotateMode.Fast)
        {
            return Tweening.Rotate(target, duration, () => target.localEulerAngles, v => target.localEulerAngles = v, endValue);
        }

        public static Tweener DOBlendableLocalMoveBy(this Transform target, Vector3 byValue, float duration)
        {
            return Tweening.By(target, duration, byValue, d => target.localPosition += d);
        }

        public static Tweener DOBlendableLocalRotateBy(this Transform target, Vector3 byValue, float duration, RotateMode mode = RotateMode.Fast)
        {
            return Tweening.By(target, duration, byValue, d => target.localEulerAngles += d);
        }

        public static Tweener DOShakeRotation(this Transform target, float duration, Vector3 strength, int vibrato, float randomness, bool fadeOut)
        {
            return Tweening.Shake(target, duration, strength, vibrato, randomness, fadeOut, () => target.localEulerAngles, v => target.localEulerAngles = v);
        }

        public static Tweener DOFieldOfView(this Camera target, float endValue, float duration)
        {
            return Tweening.To(target, duration, () => target.fieldOfView, v => target.fieldOfView = v, endValue, Tweening.Lerp);
        }

        // Shakes the camera's local position along its X and Y axes.
        public static Tweener DOShakePosition(this Camera target, float duration, float strength, int vibrato, float randomness, bool fadeOut)
        {
            Transform transform = target.transform;
            return Tweening.Shake(target, duration, new Vector3(strength, strength, 0f), vibrato, randomness, fadeOut, () => transform.localPosition, v => transform.localPosition = v);
        }

        /// <summary>
        /// This stub has no HasProperty check. The real shortcut logs a missing property and
        /// returns null, while this stub tweens whatever GetFloat returns.
        /// </summary>
        public static Tweener DOFloat(this Material target, float endValue, string property, float duration)
        {
            return Tweening.To(target, duration, () => target.GetFloat(property), v => target.SetFloat(property, v), endValue, Tweening.Lerp);
        }

        public static int DOKill(this Component target, bool complete = false)
        {
            return DOTween.Kill(target, complete);
        }

        public static int DOKill(this Material target, bool complete = false)
        {
            return DOTween.Kill(target, complete);
        }

        public static int DOComplete(this Component target, bool withCallbacks = false)
        {
            return DOTween.Complete(target, withCallbacks);
        }

        public static int DOPause(this Component target)
        {
            return DOTween.Pause(target);
        }

        private static float Snap(float value, bool snapping)
        {
            return snapping ? Mathf.Round(value) : value;
        }
    }
}
