/*
 * Plays the jackpot reveal as a coroutine chain. The jackpot panel shrinks from five times size to
 * normal while fading in, and a lens fades to half opacity. A winner then gets confetti, coin
 * particles and a count from 0 up to the value. A loser gets a flying coin whose path is adjusted
 * to a placeholder, and a count from the value down to 0. Both cases end by shrinking and fading
 * the panel and calling Reset.
 */
using net.fendenor.gaminglib.util;
using net.fendenor.ginrummy.util;
using strange.extensions.mediation.impl;
using System.Collections;
using DG.Tweening;
using TMPro;
using UnityEngine;

namespace net.fendenor.ginrummy {
    public class JackpotAnimationController : View {
        public const float ANIMATION_DURATION = 4f;
        private const float SCALE_DURATION = .5f;
        private const float VALUE_DURATION = 2.5f;

        public RectTransform jackpot;
        public TextMeshProUGUI amount;

        public ParticleSystem left;
        public ParticleSystem right;
        public ParticleSystem coins;
        public GameObject lens;
        public GameObject flyingCoinPlaceholder;

        public AnimationCurve scale;
        public AnimationCurve easeIn;
        public AnimationCurve easeOut;

        public FlyerController flyingCoinController;

        private CoroutineChain chain;

        protected override void Awake() {
            Reset();
            // Awake stops the coin particles a second time after Reset, which already stops them.
            coins.Stop();
        }

        public CoroutineChain GetJackpotAnimationChain(int value, bool winner) {
            Reset();
            // The text starts at the same number the count tween starts from: 0 for a winner, the
            // formatted value otherwise.
            amount.text = winner ? 0.ToString() : TextUtil.GetFormattedChipString(value);
            chain = CoroutineChain.StartChain(StartCoroutine)
                .Parallel(jackpot.gameObject.ScaleCoroutine(new Vector3(5f, 5f, 5f), Vector3.one, SCALE_DURATION, scale))
                .Parallel(jackpot.gameObject.FadeCoroutine(0, 1, SCALE_DURATION))
                .Parallel(lens.FadeCoroutine(0, .5f, .5f));
            if (winner) {
                chain.Delay(.15f)
                    .Parallel(ConfettiCoroutine())
                    .Add(coins.Play)
                    .Add(CountAnimation(value, winner))
                    .Delay(.85f);
            } else {
                // Control point 3 of the flying coin's path takes the placeholder's local x and
                // keeps its other coordinates, and the point is then written back.
                var controlPoint = flyingCoinController.path.GetControlPoint(3);
                controlPoint.x = flyingCoinPlaceholder.GetComponent<RectTransform>().localPosition.x;
                flyingCoinController.path.SetControlPoint(3, controlPoint);
                chain.Delay(.5f)
                    .Add(flyingCoinController.StartAnimation)
                    .Delay(.35f)
                    .Add(CountAnimation(value, winner))
                    .Delay(.15f);
            }

            // These closing steps are appended after either branch, so both outcomes share the
            // same exit.
            chain.Parallel(jackpot.gameObject.ScaleCoroutine(Vector3.zero, SCALE_DURATION))
                .Parallel(lens.FadeCoroutine(.5f, 0, .5f))
                .Add(jackpot.gameObject.FadeCoroutine(1, 0, .5f))
                .Add(Reset);
            return chain;
        }

        public void SkipAnimations() {
            if (chain != null) {
                chain.Stop();
                StopAllCoroutines();
            }

            Reset();
        }

        public void Reset() {
            jackpot.gameObject.Fade(0);
            lens.Fade(0);
            jackpot.anchoredPosition = Vector3.zero;
            left.Stop();
            right.Stop();
            coins.Stop();
            flyingCoinController.StopAnimation();
        }

        private IEnumerator CountAnimation(float value, bool winner) {
            if (amount == null) {
                yield break;
            }
            // The getter always returns the start value, 0 or value, and the setter writes each
            // tweened number truncated to long. For value 500 and a winner, the text climbs from 0
            // to 500 over 2.5 seconds.
            var tween = DOTween.To(() => winner ? 0f : value,
                x => { if (amount != null) {amount.text = TextUtil.GetFormattedChipString((long) x);}},
                winner ? value : 0f, VALUE_DURATION);
            // Waiting for completion makes the chain's next step start only after the count ends.
            yield return tween.WaitForCompletion();
        }

        private IEnumerator ConfettiCoroutine() {
            // The right confetti plays 0.5 seconds in, and the left one 0.15 seconds after that.
            yield return new WaitForSeconds(.5f);
            right.Play();
            yield return new WaitForSeconds(.15f);
            left.Play();
        }
    }
}
