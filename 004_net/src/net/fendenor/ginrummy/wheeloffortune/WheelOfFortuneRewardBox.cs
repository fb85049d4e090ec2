/*
 * Drives one reward tile on the wheel-of-fortune screen. SetChipReward or SetBoosterReward picks
 * the tile's look, and public coroutines then move, scale, tilt, float, shake, count down and pop
 * up its info bubble. Callers run those coroutines themselves. Most of the animations advance an
 * elapsed time by Time.deltaTime each frame and read an inspector-assigned AnimationCurve at
 * elapsed/duration. Many of them then snap to a final value after the loop. Shared state is small:
 * chipReward links SetChipReward to CountdownAnimation, and floatAnimation keeps at most one float
 * loop running.
 */
using System.Collections;
using DG.Tweening;
using net.fendenor.ginrummy.util;
using net.fendenor.gaminglib.util;
using UnityEngine;
using TMPro;
using UnityEngine.UI;

namespace net.fendenor.ginrummy.wheeloffortune
{
    public class WheelOfFortuneRewardBox : MonoBehaviour
    {        
        /// <summary>
        /// Trigger name sent to the Animator by StartSmokeAnimation; it must match a trigger
        /// parameter in the tile's Animator controller.
        /// </summary>
        private const string SmokeTrigger = "Smoke";

        /// <summary>
        /// Small starting scale: PositionAnimation grows from it to full size, and CollectAnimation
        /// shrinks back to it at the end.
        /// </summary>
        private readonly Vector3 initialScale = new Vector3(0.3f, 0.3f, 1f);
        /// <summary>
        /// The collided flag in CollectAnimation picks between this larger pop and the smaller
        /// collideCollectScale.
        /// </summary>
        private readonly Vector3 collectScale = new Vector3(1.5f, 1.5f, 1f);
        private readonly Vector3 collideCollectScale = new Vector3(1.1f, 1.1f, 1f);

        /// <summary>
        /// Glow colours pair with the background sprites: purple for multiplied chips and won
        /// boosters, blue for plain chips, gray for boosters not won.
        /// </summary>
        private readonly Color blueGlowColor = new Color(0.40392157f, 0.7372549f, 0.85490197f);
        private readonly Color purpleGlowColor = new Color(0.5921569f, 0.25490198f, 0.6784314f);
        private readonly Color grayGlowColor = new Color(0.2784314f, 0.27450982f, 0.29803923f);
        
        public GameObject booster;
        public TextMeshProUGUI chipAmount;
        
        [SerializeField] private Image glow;
        [SerializeField] private Image background;
        [SerializeField] private GameObject coin;
        [SerializeField] private GameObject chainLock;
        [SerializeField] private AnimationCurve verticalMovementCurve;
        [SerializeField] private AnimationCurve floatingCurve;
        [SerializeField] private AnimationCurve collideCurve;
        [SerializeField] private AnimationCurve scaleCurve;
        [SerializeField] private AnimationCurve sideScaleCurve;
        [SerializeField] private Sprite blueSprite;
        [SerializeField] private Sprite pinkSprite;
        [SerializeField] private Sprite graySprite;
        [SerializeField] private Sprite purpleSprite;
        
        public GameObject infoBubble;
        
        /// <summary>
        /// Handle of the running FloatAnimation. A non-null value makes StartFloatAnimation refuse
        /// to start a second loop and lets StopFloatAnimation stop this one.
        /// </summary>
        private IEnumerator floatAnimation;

        /// <summary>
        /// Starting value for CountdownAnimation; only SetChipReward assigns it, so a booster tile
        /// counts down from whatever it last held (0 by default).
        /// </summary>
        private long chipReward;
 
        private void Start()
        {
            // The glow spin started here has no end condition; it stops only when the object is
            // disabled or destroyed.
            StartCoroutine(GlowRotateAnimation());
        }

        /// <summary>
        /// Shows the chip text and coin and hides the booster. isMultiplied selects the purple look
        /// instead of blue.
        /// </summary>
        public void SetChipReward(bool isMultiplied, long reward)
        {
            booster.gameObject.SetActive(false);
            chipAmount.gameObject.SetActive(true);
            coin.SetActive(true);
            background.sprite = isMultiplied ? purpleSprite : blueSprite;
            glow.color = isMultiplied ? purpleGlowColor : blueGlowColor;
            chipReward = reward;
        }

        /// <summary>
        /// A booster that was not won keeps its chain lock and the gray look. chipReward is left
        /// unchanged.
        /// </summary>
        public void SetBoosterReward(bool isWinned)
        {
            booster.gameObject.SetActive(true);
            chipAmount.gameObject.SetActive(false);
            coin.SetActive(false);
            chainLock.SetActive(!isWinned);
            background.sprite = isWinned ? pinkSprite : graySprite;
            glow.color = isWinned ? purpleGlowColor : grayGlowColor;
        }

        public void StartSmokeAnimation()
        {
            // Glow and lock are hidden first so they do not show over the smoke.
            glow.gameObject.SetActive(false);
            chainLock.SetActive(false);
            // The Animator is enabled here before the trigger is set, so it may sit disabled until
            // now. Without an Animator nothing plays and the tile is not destroyed by this path.
            var animator = gameObject.GetComponent<Animator>();
            if (animator != null)
            {
                animator.enabled = true;
                animator.SetTrigger(SmokeTrigger);                
            }
        }

        public void SmokeAnimationFinished()
        {
            // Destroying the tile also ends every coroutine started on this component, including
            // the endless glow and float loops.
            Destroy(gameObject);
        }
        
        public IEnumerator CollectAnimation(Vector2 position, bool collided)
        {
            var rectTransform = gameObject.GetComponent<RectTransform>();
            var currentScale = collided ? collideCollectScale : collectScale;
            var latestScale = rectTransform.localScale;
            // The chain scales up over 0.5 s, adds the 0.25 s move with Parallel, then scales down
            // to initialScale over 0.25 s. The outer yield waits for the whole chain.
            yield return CoroutineChain.StartChain(StartCoroutine)
                .Add(ViewUtil.ScaleCoroutine(gameObject, latestScale, currentScale, 0.5f))
                .Parallel(ViewUtil.MoveCoroutine(rectTransform, position, 0.25f))
                .Add(ViewUtil.ScaleCoroutine(gameObject, currentScale, initialScale, 0.25f)).StartCoroutine();
        }
        
        public IEnumerator PositionAnimation(Vector2 targetPosition, float targetAngle, float duration, bool shouldWait = true)
        {
            var currentDuration = 0f;
            var rectTransform = GetComponent<RectTransform>();
            var initialPosition = rectTransform.anchoredPosition;
            // If duration is zero or less the loop is skipped and the tile snaps straight to its
            // target. On the last frame ratio can pass 1; the Lerps clamp it, and the snap below
            // fixes the rest.
            while (currentDuration < duration)
            {
                currentDuration += Time.deltaTime;
                var ratio = (currentDuration / duration);
                rectTransform.anchoredPosition = Vector2.Lerp(initialPosition, targetPosition, ratio);
                // Lifts the straight-line path into an arc: 150 units times the curve value. For
                // example, a curve value of 0.5 at mid-flight puts the tile 75 units above the
                // line.
                rectTransform.anchoredPosition = new Vector2(rectTransform.anchoredPosition.x, rectTransform.anchoredPosition.y + 150f * verticalMovementCurve.Evaluate(ratio));
                rectTransform.localScale = Vector3.Lerp(initialScale, GinRummyConstants.VECTOR_ONE, ratio);
                rectTransform.localRotation = Quaternion.Euler(0f, 0f, Mathf.Lerp(0f, targetAngle, ratio));

                yield return null;
            }

            rectTransform.localScale = GinRummyConstants.VECTOR_ONE;
            rectTransform.localRotation = Quaternion.Euler(0, 0, targetAngle);
            rectTransform.anchoredPosition = targetPosition;

            // Floating starts only when asked. A positive target angle makes the float's
            // horizontal phase run the "left" way.
            if (shouldWait)
            {
                StartCoroutine(StartFloatAnimation(targetAngle > 0));
            }
        }

        public IEnumerator CollideAnimation(Vector2 targetPosition, float duration, bool left)
        {
            glow.gameObject.SetActive(false);
            var currentDuration = 0f;
            var rectTransform = GetComponent<RectTransform>();
            rectTransform.localRotation = Quaternion.Euler(0f, 0f, 0f);
            var initialPosition = rectTransform.anchoredPosition;
            // The tile travels along this straight vector; collideCurve only shapes how far along
            // it the tile is at each moment.
            var path = (targetPosition - initialPosition);
            while (currentDuration < duration)
            {
                currentDuration += Time.deltaTime;
                var ratio = (currentDuration / duration);
                rectTransform.anchoredPosition = initialPosition + (path) * collideCurve.Evaluate(ratio);
                // The tilt applies only in the last 20% of the time. At ratio 0.9, rotationRatio
                // is 0.5, giving 3° when left or -1.5° otherwise. The tilt is not reset after the
                // loop.
                if (ratio > 0.8f)
                {
                    var rotationRatio = (ratio - 0.8f) / 0.2f;
                    rectTransform.localEulerAngles = new Vector3(0f, 0f, rotationRatio * (left ? 6f : -3f));    
                }

                yield return null;
            }

            rectTransform.anchoredPosition = targetPosition;
        }
        
        public IEnumerator StartFloatAnimation(bool left)
        {
            // This iterator ends at once either way; the float loop itself runs as its own
            // coroutine on this component.
            if (floatAnimation != null)
            {
                yield break;
            }
            floatAnimation = FloatAnimation(left);
            StartCoroutine(floatAnimation);
        }

        public IEnumerator StopFloatAnimation()
        {
            if (floatAnimation != null)
            {
                // Stopping leaves the tile wherever the float last put it; the position is not
                // restored.
                StopCoroutine(floatAnimation);
                floatAnimation = null;
            }

            yield break;
        }

        private IEnumerator FloatAnimation(bool left)
        {
            var currentDuration = 0f;        
            var rectTransform = GetComponent<RectTransform>();
            // The float is centred on wherever the tile stands when the loop starts.
            var initialPos = rectTransform.anchoredPosition;
            var offset = left ? 0.25f : -0.25f;

            while (true)
            {
                currentDuration += Time.deltaTime;
                // Halving time makes one curve cycle take 2 seconds. The quarter-cycle phase
                // offset keeps the 8-unit x sway out of step with the 16-unit y bob.
                var slowDuration = currentDuration / 2;
                var yDist = 16f * floatingCurve.Evaluate(slowDuration % 1);
                var xDist = 8f * floatingCurve.Evaluate((slowDuration + offset) % 1);
                rectTransform.anchoredPosition = initialPos + new Vector2(xDist, yDist);
                yield return null;
            }
        }

        public IEnumerator MagnetAnimation(float variant = 0f, float duration = 4f)
        {
            var currentDuration = 0f;        
            var rectTransform = GetComponent<RectTransform>();
            var initialYPos = rectTransform.anchoredPosition.y;
            var initialXPos = rectTransform.anchoredPosition.x;
            
            while (currentDuration < duration)
            {
                currentDuration += Time.deltaTime;
                // A 2-unit bob on a 1-second cycle. variant shifts the phase so several tiles can
                // move out of step. The final offset is not cleared.
                var yDist = 2f * floatingCurve.Evaluate((currentDuration + variant) % 1);
                rectTransform.anchoredPosition = new Vector2(initialXPos, initialYPos + yDist);
                yield return null;
            }
        }

        public IEnumerator ShakeAnimation(float duration)
        {
            var currentDuration = 0f;        
            var rectTransform = GetComponent<RectTransform>();
            
            while (currentDuration < duration)
            {
                currentDuration += Time.deltaTime;
                // Ten curve cycles per second, with up to 3° of tilt; rotation returns to zero
                // afterwards.
                rectTransform.localEulerAngles = new Vector3(0f, 0f, 3f * floatingCurve.Evaluate((currentDuration * 10) % 1));
                yield return null;
            }
            
            rectTransform.localEulerAngles = new Vector3(0f, 0f, 0f);
        }
        
            public IEnumerator ScaleAnimation(float duration, bool sideScale)
        {
            var currentDuration = 0f;
            var rectTransform = GetComponent<RectTransform>();
            // sideScale picks which curve shapes the scale. The end scale is the curve's value at
            // 1, not necessarily full size.
            var curve = sideScale ? sideScaleCurve : scaleCurve;

            while (currentDuration < duration)
            {
                currentDuration += Time.deltaTime;
                var ratio = curve.Evaluate((currentDuration / duration));
                var currentScale = new Vector3(ratio, ratio, 1f);
                rectTransform.localScale = currentScale;
                
                yield return null;
            }
            
            var ratio2 = curve.Evaluate(1f);
            var currentScale2 = new Vector3(ratio2, ratio2, 1f);
            rectTransform.localScale = currentScale2;
        }

        public IEnumerator GlowRotateAnimation()
        {
            glow.gameObject.SetActive(true);
            var glowTransform = glow.gameObject.GetComponent<RectTransform>();

            while (true)
            {   
                // The spin is a fixed 0.5° per frame, so its speed depends on the frame rate, for
                // example 30°/s at 60 fps.
                glowTransform.Rotate(0f, 0f, 0.5f);
                yield return null;
            }
        }
        
        public IEnumerator CountdownAnimation(WheelOfFortuneRewards wofRewards, float duration = 4f)
        {
            var currentDuration = 0f;
            var frameSkip = 0;
            while (currentDuration < duration)
            {
                currentDuration += Time.deltaTime;
                frameSkip++;
                // frameSkip is incremented before this test, so the first frame updates and every
                // second frame only yields, halving the text updates.
                if (frameSkip % 2 == 0)
                {
                    yield return null;
                    continue;
                }
                
                // The value counts down linearly from chipReward and is truncated to a whole
                // number. For example, 1000 chips over 4 s shows 750 at 1 s.
                var ratio = 1 - Mathf.Clamp(currentDuration / duration, 0f, 1f);
                var currentValue = (long)(chipReward * ratio);
                wofRewards.SetChipReward(currentValue, chipAmount, false);
                yield return null;
            }
            // Ends on exactly 0, since truncation and skipped frames may not reach it inside the
            // loop.
            wofRewards.SetChipReward(0, chipAmount, false);
        }
        
        public IEnumerator InfoBubbleAnimation(float duration = 0.5f)
        {
            var currentDuration = 0f;
            var rectTransform = infoBubble.GetComponent<RectTransform>();
            // The bubble is set to zero scale before it is activated so it never shows at full
            // size for a frame. collideCurve then grows it, and it snaps to full size at the end.
            rectTransform.localScale = GinRummyConstants.VECTOR_ZERO;
            infoBubble.SetActive(true);
            
            while (currentDuration < duration)
            {
                currentDuration += Time.deltaTime;
                var ratio = currentDuration / duration;
                var value = collideCurve.Evaluate(ratio);
                rectTransform.localScale = new Vector3(value, value, value);
                yield return null;
            }

            rectTransform.localScale = GinRummyConstants.VECTOR_ONE;
        }
    }
}
