/*
 * Plays the undercut effect in stages. A lens fades in, the undercut badge and the lightning scale
 * up, and the lightning flashes with sparks. The badge then shrinks while moving to a destination,
 * a caller callback updates the points, and the lightning flashes again at that spot.
 * GetUndercutAnimationChain builds this sequence as a CoroutineChain on this behaviour and returns
 * it, and SkipAnimations stops it. Reset returns every element to its hidden state; it runs on
 * Awake and before each new chain, so repeated plays start alike.
 */
using System;
using System.Collections;
using net.fendenor.ginrummy.util;
using net.fendenor.gaminglib.audio;
using net.fendenor.gaminglib.util;
using strange.extensions.mediation.impl;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace net.fendenor.ginrummy
{
    public class UndercutAnimationController : View
    {
        public Image undercut;
        public Image lightning;
        public ParticleSystem sparks;
        public GameObject lens;

        public AnimationCurve lightningAnimation;
        public AnimationCurve easeIn;
        public AnimationCurve easeOut;

        [Inject] public IAudioManager audioManager { get; set; }

        /// <summary>
        /// Keeps the most recently built chain so that SkipAnimations can stop it.
        /// </summary>
        private CoroutineChain chain;

        public const float ANIMATION_DURATION = 2.1f;
        const float SCALE_DURATION = 1f;
        const float LIGHTNING_DURATION = 0.3f;
        const float MOVE_DURATION = 0.6f;

        protected override void Awake()
        {
            Reset();
        }

        public CoroutineChain GetUndercutAnimationChain(Vector3 destination, Action pointUpdate)
        {
            Reset();
            // The chain starts coroutines through this behaviour's StartCoroutine, which is why
            // StopAllCoroutines in SkipAnimations also ends them.
            chain = CoroutineChain.StartChain(StartCoroutine).
                Add(() => audioManager.PlaySfx("Undercut animation", true)).
                Parallel(ViewUtil.FadeCoroutine(lens, 0f, SCALE_DURATION * 0.5f, SCALE_DURATION * 0.5f)).
                Parallel(ViewUtil.ScaleCoroutine(undercut.gameObject, Vector3.one, SCALE_DURATION, easeOut)).
                Add(ViewUtil.ScaleCoroutine(lightning.gameObject, Vector3.one, SCALE_DURATION, easeOut)).
                Parallel(LightningCoroutine()).
                Add(() => sparks.Play()).
                Delay(SCALE_DURATION * 0.5f).
                Parallel(ViewUtil.FadeCoroutine(lens, SCALE_DURATION * 0.5f, 0f, SCALE_DURATION * 0.5f)).
                Parallel(MoveOutCoroutine(undercut.gameObject, destination, easeIn, MOVE_DURATION)).
                Add(delegate ()
                {
                    // Moves the hidden lightning to the badge's destination at half scale, so the
                    // final flash appears where the points are updated.
                    lightning.gameObject.transform.position = destination;
                    lightning.gameObject.transform.localScale = new Vector3(0.5f, 0.5f, 0.5f);
                }).
                Delay(MOVE_DURATION).
                Add(pointUpdate).
                Add(LightningCoroutine());
            return chain;
        }

        /// <summary>
        /// Reset runs even when no chain has been built, so calling this before any animation still
        /// leaves everything hidden.
        /// </summary>
        public void SkipAnimations()
        {
            if (chain != null)
            {
                chain.Stop();
                StopAllCoroutines();
            }
            Reset();
        }

        public void Reset()
        {
            undercut.gameObject.transform.localPosition = Vector3.zero;
            // Zero scale keeps the badge and the lightning invisible until the chain scales them
            // to one.
            undercut.gameObject.transform.localScale = Vector3.zero;
            lightning.gameObject.transform.localPosition = Vector3.zero;
            lightning.gameObject.transform.localScale = Vector3.zero;
            sparks.gameObject.transform.localPosition = Vector3.zero;
            // Unlike the badge and the lightning, the sparks keep unit scale and appear only
            // through sparks.Play in the chain.
            sparks.gameObject.transform.localScale = Vector3.one;
            ViewUtil.Fade(lightning.gameObject, 0f);
            ViewUtil.Fade(lens, 0f);
        }

        private IEnumerator LightningCoroutine()
        {
            PeakCoroutine lightningFlash = new PeakCoroutine(delegate (float t)
            {
                float alpha = lightningAnimation.Evaluate(t);
                lightning.color = ViewUtil.GetColorWithAlpha(lightning.color, alpha);
            });
            // The flash alpha follows lightningAnimation, sampled with the PeakCoroutine's t over
            // LIGHTNING_DURATION seconds.
            return ViewUtil.BaseCoroutine(lightningFlash, LIGHTNING_DURATION);
        }

        /// <summary>
        /// Position is read and written on undercut, while scale is applied to target; the chain
        /// passes undercut's own object, so both act on one transform. Vector3.Lerp clamps t to
        /// 0..1, so a last frame that overshoots the duration still ends at destination with zero
        /// scale. A duration of zero or less skips the loop.
        /// </summary>
        private IEnumerator MoveOutCoroutine(GameObject target, Vector3 destination, AnimationCurve interpolation, float duration)
        {
            float elapsedTime = 0f;
            Vector3 initialScale = target.transform.localScale;
            Vector3 initialPosition = undercut.transform.position;
            while (elapsedTime < duration)
            {
                elapsedTime += Time.deltaTime;
                float t = interpolation.Evaluate(elapsedTime / duration);
                undercut.transform.position = Vector3.Lerp(initialPosition, destination, t);
                target.transform.localScale = Vector3.Lerp(initialScale, Vector3.zero, t);
                yield return null;
            }
        }
    }
}
