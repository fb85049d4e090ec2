/*
 * Shows a floating signed amount that drifts onto either the coin or the gem counter and then
 * fades away. PlayAnimation picks the target label and places this text at the target's position
 * minus offset, enlarged and with zero alpha. It then runs three coroutines in order through a
 * CoroutineChain: a 0.2 s eased fade-in, a 1 s eased move onto the target, and a 0.5 s fade and
 * shrink driven by the fade and scale curves. When the chain finishes, the text is emptied and the
 * optional callback runs.
 */
using net.fendenor.gaminglib.util;
using net.fendenor.ginrummy.util;
using strange.extensions.mediation.impl;
using System;
using System.Collections;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace net.fendenor.ginrummy
{
    [AddComponentMenu("Peak Library/CoinAnimation Text"), RequireComponent(typeof(TextMeshProUGUI))]
    public class CoinAnimationText : View
    {
        private TextMeshProUGUI self;
        /// <summary>
        /// Set by PlayAnimation and read by SelfMove and FadeOut, so those coroutines only work
        /// after a PlayAnimation call.
        /// </summary>
        private TextMeshProUGUI target;
        [SerializeField]
        private TextMeshProUGUI coinTarget;
        [SerializeField]
        private TextMeshProUGUI gemTarget;
        [SerializeField]
        private Vector2 offset;
        [SerializeField]
        private Vector3 deltaScale;
        [SerializeField]
        private AnimationCurve scale;
        [SerializeField]
        private AnimationCurve fade;
        /// <summary>
        /// Eased 0-to-1 curve shared by the fade-in and the move.
        /// </summary>
        private AnimationCurve smoothStep = AnimationCurve.EaseInOut (0f, 0f, 1f, 1f);

        protected override void Awake ()
        {
            base.Awake ();
            if (self == null) {
                self = GetComponent<TextMeshProUGUI> ();
            }
        }

        protected override void OnEnable ()
        {
            base.OnEnable ();
            if (self == null) {
                self = GetComponent<TextMeshProUGUI> ();
            }
            // Starts invisible on every enable, so no old amount shows before the next
            // PlayAnimation.
            self.color = self.color.GetColorWithAlpha (0f);
        }

        public void PlayAnimation (long amount, bool isCoinAmountChanged, Action callback = null)
        {
            target = (isCoinAmountChanged ? coinTarget : gemTarget);
            self.rectTransform.anchoredPosition = target.rectTransform.anchoredPosition - offset;
            // For example, a deltaScale of (0.5, 0.5, 0) starts the label at 1.5 times its width
            // and height; FadeOut later brings it toward the target's scale.
            self.rectTransform.localScale = (Vector3.one + deltaScale);
            if (amount >= 0L) {
                // Alpha stays 0 here and SmoothFadeIn raises it. Green is used for gains,
                // including zero, and red for losses.
                self.color = new Color (0f, 1f, 0f, 0f);
                self.text = ("+ " + TextUtil.GetFormattedChipString (amount, ",", false, true, true, false));
            } else {
                self.color = new Color (1f, 0f, 0f, 0f);
                // Math.Abs is needed because the sign is already written as "- ".
                self.text = ("- " + TextUtil.GetFormattedChipString (Math.Abs (amount), ",", false, true, true, false));
            }
            CoroutineChain chain = CoroutineChain.StartChain (new CoroutineChain.ChainDelegate (StartCoroutine)) + SmoothFadeIn () + SelfMove () + FadeOut ();
            // Empties the label once the last step has finished.
            chain.onFinish += delegate () {
                self.text = string.Empty;
            };
            if (callback != null) {
                chain.onFinish += callback;
            }
            chain.Start ();
        }
        private IEnumerator SmoothFadeIn ()
        {
            PeakCoroutine fadeIn = new PeakCoroutine ((t) => {
                self.color = self.color.GetColorWithAlpha (t);
            });
            yield return ViewUtil.BaseCoroutine (fadeIn, 0.2f, smoothStep);
        }

        private IEnumerator SelfMove ()
        {
            yield return ViewUtil.MoveCoroutine (self.rectTransform, target.rectTransform.anchoredPosition, 1f, smoothStep);
        }

        private IEnumerator FadeOut ()
        {
            PeakCoroutine fadeOut = new PeakCoroutine ((t) => {
                self.color = self.color.GetColorWithAlpha (fade.Evaluate (t));
                // Each frame lerps from the current scale, not a fixed start, so the approach
                // compounds; the result is then multiplied by the scale curve.
                self.rectTransform.localScale = (Vector3.Lerp (self.rectTransform.localScale, target.rectTransform.localScale, t) * scale.Evaluate (t));
            });
            yield return ViewUtil.BaseCoroutine (fadeOut, 0.5f);
        }

        private void ClearText()
        {
            self.text = string.Empty;
        }
    }
}
