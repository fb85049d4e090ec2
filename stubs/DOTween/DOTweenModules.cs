// Stand-in for DOTween's modules: DOTweenModuleUI (RectTransform anchors and size, CanvasGroup
// and Graphic fades and colours), DOTweenModuleSprite (SpriteRenderer fade), DOTweenModuleAudio
// (AudioSource volume), and ShortcutExtensionsTMPro (TextMesh Pro text fade, size and visible
// characters).
using DG.Tweening.Core;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace DG.Tweening
{
    public static class DOTweenModuleUI
    {
        public static Tweener DOFade(this CanvasGroup target, float endValue, float duration)
        {
            return Tweening.To(target, duration, () => target.alpha, v => target.alpha = v, endValue, Tweening.Lerp);
        }

        public static Tweener DOFade(this Graphic target, float endValue, float duration)
        {
            return Fade(target, duration, () => target.color, v => target.color = v, endValue);
        }

        public static Tweener DOColor(this Graphic target, Color endValue, float duration)
        {
            return Tweening.To(target, duration, () => target.color, v => target.color = v, endValue, Tweening.Lerp);
        }

        /// <summary>
        /// The real shortcut's optional snapping argument is absent here, as on the other anchor
        /// and size tweens in this class, so values are never rounded to whole numbers.
        /// </summary>
        public static Tweener DOAnchorPos(this RectTransform target, Vector2 endValue, float duration)
        {
            return Tweening.To(target, duration, () => target.anchoredPosition, v => target.anchoredPosition = v, endValue, Vector2.LerpUnclamped);
        }

        public static Tweener DOAnchorPosX(this RectTransform target, float endValue, float duration)
        {
            return Tweening.To(target, duration, () => target.anchoredPosition.x, v => target.anchoredPosition = new Vector2(v, target.anchoredPosition.y), endValue, Tweening.Lerp);
        }

        public static Tweener DOAnchorPosY(this RectTransform target, float endValue, float duration)
        {
            return Tweening.To(target, duration, () => target.anchoredPosition.y, v => target.anchoredPosition = new Vector2(target.anchoredPosition.x, v), endValue, Tweening.Lerp);
        }

        public static Tweener DOAnchorMin(this RectTransform target, Vector2 endValue, float duration)
        {
            return Tweening.To(target, duration, () => target.anchorMin, v => target.anchorMin = v, endValue, Vector2.LerpUnclamped);
        }

        public static Tweener DOAnchorMax(this RectTransform target, Vector2 endValue, float duration)
        {
            return Tweening.To(target, duration, () => target.anchorMax, v => target.anchorMax = v, endValue, Vector2.LerpUnclamped);
        }

        public static Tweener DOSizeDelta(this RectTransform target, Vector2 endValue, float duration)
        {
            return Tweening.To(target, duration, () => target.sizeDelta, v => target.sizeDelta = v, endValue, Vector2.LerpUnclamped);
        }

        // Moves to endValue while making numJumps hops of jumpPower height (downwards when
        // negative); the whole is one Sequence, so its ease applies to the trip.
        public static Sequence DOJumpAnchorPos(this RectTransform target, Vector2 endValue, float jumpPower, int numJumps, float duration)
        {
            int jumps = numJumps < 1 ? 1 : numJumps;
            Tweener hops = Tweening.To(target, duration, () => target.anchoredPosition, v => target.anchoredPosition = v, endValue, (start, end, p) =>
            {
                float hop = p * jumps - (float)System.Math.Floor(p * jumps);
                return Vector2.LerpUnclamped(start, end, p) + new Vector2(0f, 4f * hop * (1f - hop) * jumpPower);
            });
            hops.ease = Ease.Linear;
            Sequence sequence = DOTween.Sequence().Append(hops);
            sequence.target = target;
            return sequence;
        }

        internal static Tweener Fade(object target, float duration, DOGetter<Color> getter, DOSetter<Color> setter, float endValue)
        {
            return Tweening.To(target, duration, () => getter().a, a =>
            {
                Color color = getter();
                color.a = a;
                setter(color);
            }, endValue, Tweening.Lerp);
        }
    }

    public static class DOTweenModuleSprite
    {
        public static Tweener DOFade(this SpriteRenderer target, float endValue, float duration)
        {
            return DOTweenModuleUI.Fade(target, duration, () => target.color, v => target.color = v, endValue);
        }
    }

    public static class DOTweenModuleAudio
    {
        /// <summary>
        /// The real shortcut clamps endValue to 0..1 first, while this stub tweens to the value as
        /// given.
        /// </summary>
        public static Tweener DOFade(this AudioSource target, float endValue, float duration)
        {
            return Tweening.To(target, duration, () => target.volume, v => target.volume = v, endValue, Tweening.Lerp);
        }
    }

    public static class ShortcutExtensionsTMPro
    {
        public static Tweener DOFade(this TMP_Text target, float endValue, float duration)
        {
            return DOTweenModuleUI.Fade(target, duration, () => target.color, v => target.color = v, endValue);
        }

        public static Tweener DOFontSize(this TMP_Text target, float endValue, float duration)
        {
            return Tweening.To(target, duration, () => target.fontSize, v => target.fontSize = v, endValue, Tweening.Lerp);
        }

        public static Tweener DOMaxVisibleCharacters(this TMP_Text target, int endValue, float duration)
        {
            return Tweening.To(target, duration, () => target.maxVisibleCharacters, v => target.maxVisibleCharacters = v, endValue, Tweening.Lerp);
        }
    }
}
