/*
 * Builds the gin celebration as one coroutine chain. The four suit objects scale up while spinning
 * in place and orbiting the centre, then shrink away. The gin object then grows with a rotating
 * shine and three staggered particle bursts, moves to a given position and shrinks, and finally
 * the caller's pointUpdate action runs. Reset returns suits, gin and lens to zero scale, zero
 * position and no opacity, and it is called on Awake and before every new chain. SkipAnimations
 * stops a running chain and its coroutines before resetting.
 */
using net.fendenor.gaminglib.audio;
using net.fendenor.gaminglib.util;
using net.fendenor.ginrummy.util;
using strange.extensions.mediation.impl;
using UnityEngine;
using System;
using System.Collections;

namespace net.fendenor.ginrummy {
    public class GinAnimationController : View {
        public const float ANIMATION_DURATION = 2.6f;
        private const float ROTATION_DURATION = 2f;
        private const float START_SCALE_DURATION = 1.3f;
        private const float END_SCALE_DURATION = .2f;
        private const float GIN_SCALE_DURATION = .3f;
        private const float MOVE_DURATION = .6f;
        private const float SELF_ROTATION_DEGREE = 360f;
        private const float SHINE_ROTATION_DEGREE = 45f;
        private const float CENTER_ROTATION_DEGREE = 3f;

        public GameObject clubs;
        public GameObject diamonds;
        public GameObject spades;
        public GameObject hearts;
        public GameObject suits;
        public GameObject gin;
        public GameObject shine;
        public GameObject lens;

        public ParticleSystem green;
        public ParticleSystem blue;
        public ParticleSystem purple;

        public AnimationCurve easeIn;
        public AnimationCurve easeOut;

        private CoroutineChain chain;

        [Inject]
        public IAudioManager audioManager { get; set; }

        protected override void Awake() {
            // Suits and gin start at zero scale, so nothing shows until a chain is run.
            Reset();
        }

        /// <summary>
        /// The Vector3 named transform is the local target for the gin object's move. pointUpdate
        /// is the chain's final step.
        /// </summary>
        public CoroutineChain GetGinAnimationChain(Vector3 transform, Action pointUpdate) {
            // Resetting first stops coroutines left from a previous chain, so the scale steps
            // start from zero rather than from a half-finished state.
            Reset();
            chain = CoroutineChain.StartChain(StartCoroutine)
                .Add(() => audioManager.PlaySfx("Gin animation", true))
                .Parallel(lens.FadeCoroutine(0, .5f, .5f))
                .Parallel(ScaleCoroutine(suits, Vector3.one, easeIn, START_SCALE_DURATION))
                .Parallel(RotateAroundSelf())
                .Parallel(RotateAroundCenter())
                .Delay(START_SCALE_DURATION)
                .Add(ScaleCoroutine(suits, new Vector3(.8f, .8f, .8f), easeOut, GIN_SCALE_DURATION))
                .Parallel(ScaleCoroutine(suits, Vector3.zero, easeIn, END_SCALE_DURATION))
                .Delay(.1f)
                .Parallel(ScaleCoroutine(gin, new Vector3(1.6f, 1.6f, 1.6f), easeOut, GIN_SCALE_DURATION))
                .Parallel(Shine())
                .Add(green.Play)
                .Delay(.1f)
                .Add(blue.Play)
                .Delay(.1f)
                .Add(purple.Play)
                .Delay(.1f)
                .Parallel(gin.MoveCoroutine(transform, MOVE_DURATION, false, easeIn))
                .Parallel(lens.FadeCoroutine(.5f, 0f, .5f))
                .Add(ScaleCoroutine(gin, Vector3.zero, easeIn, MOVE_DURATION))
                .Add(pointUpdate);

            return chain;
        }

        public void Reset() {
            StopAllCoroutines();
            suits.transform.localScale = Vector3.zero;
            gin.transform.localScale = Vector3.zero;
            gin.transform.localPosition = Vector3.zero;
            lens.Fade(0);
        }

        public void SkipAnimations() {
            if (chain != null) {
                chain.Stop();
                StopAllCoroutines();
                // The chain's OnFinish is still called after stopping. Without a chain, only Reset
                // runs.
                chain.OnFinish();
            }

            Reset();
        }

        private IEnumerator RotateAroundSelf() {
            return new PeakCoroutine(t => {
                // The rate is 360 degrees per second of frame time around local Y; the curve value
                // t is ignored.
                var rotation = new Vector3(0, SELF_ROTATION_DEGREE*Time.deltaTime, 0);
                clubs.transform.Rotate(rotation);
                diamonds.transform.Rotate(rotation);
                spades.transform.Rotate(rotation);
                hearts.transform.Rotate(rotation);
            }).BaseCoroutine(ROTATION_DURATION);
        }

        private IEnumerator Shine() {
            return new PeakCoroutine(t => {
                var rotation = new Vector3(0, 0, SHINE_ROTATION_DEGREE*Time.deltaTime);
                // The shine turns at 45 degrees per second around Z, with the sign reversed.
                shine.transform.Rotate(-rotation);
            }).BaseCoroutine(ROTATION_DURATION);
        }

        private IEnumerator RotateAroundCenter() {
            // angle is captured by the closure, so it keeps accumulating across frames for this
            // one coroutine instance.
            float angle = 0f;
            return new PeakCoroutine(t => {
                // The angle falls by 3 per second of frame time; after one second it is -3, taken
                // as radians by Mathf.Sin and Mathf.Cos.
                angle -= CENTER_ROTATION_DEGREE*Time.deltaTime;
                float maxX = 200;
                float maxY = 200;


                var cos_angle = Mathf.Sin(angle);
                var sin_angle = Mathf.Cos(angle);

                var cos_angle2 = Mathf.Sin(angle + 180f);
                var sin_angle2 = Mathf.Cos(angle + 180f);

                // Clubs and spades sit opposite each other on a circle of radius 200 in the Y-Z
                // plane, and diamonds and hearts in the X-Z plane, each keeping its other
                // coordinate unchanged.
                clubs.transform.localPosition = new Vector3(clubs.transform.localPosition.x, maxY * cos_angle2,
                    maxY * sin_angle2);
                spades.transform.localPosition = new Vector3(spades.transform.localPosition.x, -maxY * cos_angle2,
                    -maxY * sin_angle2);
                diamonds.transform.localPosition = new Vector3(maxX * cos_angle, diamonds.transform.localPosition.y,
                    maxX * sin_angle);
                hearts.transform.localPosition = new Vector3(-maxX * cos_angle, hearts.transform.localPosition.y,
                    -maxX * sin_angle);
            }).BaseCoroutine(ROTATION_DURATION);
        }

        private IEnumerator ScaleCoroutine(GameObject target, Vector3 scale, AnimationCurve interpolation, float duration) {
            var elapsedTime = 0f;
            // The iterator body runs only when the coroutine is first advanced, so the start scale
            // is whatever the target has at that moment, not when the chain was built.
            var initialScale = target.transform.localScale;
            // With zero duration the loop never runs and the scale is left unchanged.
            while (elapsedTime < duration) {
                elapsedTime += Time.deltaTime;
                // The progress fraction is mapped through the curve each frame; on the last frame
                // it can exceed 1 because elapsedTime overshoots duration.
                var t = interpolation.Evaluate(elapsedTime/duration);
                target.transform.localScale = Vector3.Lerp(initialScale, scale, t);

                yield return null;
            }
        }
    }
}
