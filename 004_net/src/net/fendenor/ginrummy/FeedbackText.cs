/*
 * Shows a randomly chosen praise sprite for a gin rummy result and animates it. Initialize picks
 * one sprite from the options listed for the given FeedbackType, sizes and places the image, then
 * calls Reset so it starts invisible at half scale. Play, only when the meld-texts setting is on,
 * starts a chain that lifts, enlarges and fades the image in, then lifts and enlarges it further
 * while fading it out.
 */
using System.Collections;
using System.Collections.Generic;
using net.fendenor.gaminglib.util;
using net.fendenor.ginrummy.util;
using strange.extensions.mediation.impl;
using UnityEngine;
using UnityEngine.UI;

namespace net.fendenor.ginrummy {
    [RequireComponent(typeof(Image))]
    public class FeedbackText : View {
        private const float HEIGHT = 50f;

        [Inject] public SettingsModel settingsModel { get; set; }

        /// <summary>
        /// Each member's numeric value is used as an index into sprites, so this order must match
        /// the serialized sprite array, from AMAZING at 0 to WONDERFUL at 20.
        /// </summary>
        private enum Text {
            AMAZING,
            COOL,
            EXCELLENT,
            FANCY,
            NICE,
            PERFECT,
            WOOW,
            ASTOUNDING,
            AWESOME,
            DYNAMITE,
            FANTASTIC,
            GREAT,
            IMPRESSIVE,
            LEGENDARY,
            PHENOMENAL,
            REMARKABLE,
            SPECTACULAR,
            STRIKING,
            STUNNING,
            SUPERB,
            WONDERFUL
        }

        /// <summary>
        /// A FeedbackType with no entry here makes GetRandomImage throw KeyNotFoundException on the
        /// dictionary lookup.
        /// </summary>
        private readonly Dictionary<FeedbackType, Text[]> validImages = new Dictionary<FeedbackType, Text[]>() {
            {FeedbackType.WINNER_FIRST_SET, new[] {Text.NICE, Text.FANCY}},
            {FeedbackType.WINNER_SECOND_SET, new[] {Text.PERFECT, Text.EXCELLENT, Text.AMAZING, Text.SUPERB}},
            {FeedbackType.WINNER_THIRD_SET, new[] {Text.SPECTACULAR, Text.PHENOMENAL, Text.FANTASTIC, Text.REMARKABLE}},
            {FeedbackType.WINNER_ONE_CARD_LEFT, new[] {Text.GREAT, Text.AWESOME, Text.WONDERFUL, Text.IMPRESSIVE}},
            {FeedbackType.WINNER_LESS_THAN_FIVE, new[] {Text.COOL, Text.WOOW}},
            {FeedbackType.LOSER_ONE_LAYOFF, new[] {Text.FANCY, Text.NICE, Text.COOL}},
            {FeedbackType.LOSER_TWO_LAYOFF, new[] {Text.WOOW, Text.AMAZING}},
            {FeedbackType.LOSER_THREE_LAYOFF, new[] {Text.PERFECT, Text.EXCELLENT}},
            {FeedbackType.LOSER_MORE_THAN_THREE, new[] {Text.STUNNING}},
            {FeedbackType.UNDERCUT, new[] {Text.DYNAMITE, Text.STUNNING, Text.ASTOUNDING, Text.LEGENDARY, Text.STRIKING}},
        };

        [SerializeField] private Sprite[] sprites;

        private AnimationCurve smoothStep = AnimationCurve.EaseInOut(0, 0, 1, 1);

        public void Initialize(FeedbackType type, float xOffset) {
            var image = GetComponent<Image>();
            image.sprite = GetRandomImage(type);
            image.SetNativeSize();

            // The image sits 100 units below its anchor, shifted sideways by xOffset, at z -30.
            Vector2 offset = new Vector2(xOffset, -100);
            image.rectTransform.anchoredPosition3D = new Vector3(offset.x, offset.y, -30f);
            // Reset runs last so that the native size and position are set before the image is
            // hidden for Play.
            Reset();
        }

        public IEnumerator Play() {
            if (settingsModel.MeldTextsOn) {
                RectTransform rectTransform = GetComponent<RectTransform>();
                Vector2 origPos = rectTransform.anchoredPosition;
                // With HEIGHT at 50, the first group moves the image 100 units above its start and
                // scales it to 1.75, and the second moves it to 200 units above the start and
                // scales it to 3.
                Vector2 offsetPos = new Vector2(0, HEIGHT*2);
                CoroutineChain chain = CoroutineChain.StartChain(StartCoroutine)
                    - ViewUtil.MoveCoroutine(rectTransform, origPos + offsetPos, 0.2f, smoothStep)
                    - ViewUtil.ScaleCoroutine(gameObject, Vector3.one*1.75f, 0.2f, smoothStep)
                    + ViewUtil.FadeCoroutine(gameObject, 0f, 1f, 0.2f, smoothStep)
                    + 1f
                    - ViewUtil.MoveCoroutine(rectTransform, origPos + offsetPos*2, 0.2f, smoothStep)
                    - ViewUtil.ScaleCoroutine(gameObject, Vector3.one*3f, 0.2f, smoothStep)
                    + ViewUtil.FadeCoroutine(gameObject, 1f, 0f, 0.2f, smoothStep);
                chain.Start();
                // The coroutine ends after one frame while the chain keeps running under
                // StartCoroutine, so anything waiting on Play does not wait for the animation.
                // When the setting is off, nothing moves and the image stays hidden from Reset.
                yield return null;
            }
        }

        public void Reset() {
            // Fading to 0 and scaling to 0.5 give Play's fade-in and scale-up their starting
            // point.
            ViewUtil.Fade(gameObject, 0f);
            StartCoroutine(ViewUtil.ScaleCoroutine(gameObject, Vector3.one*0.5f, 0f));
        }

        private Sprite GetRandomImage(FeedbackType type) {
            var options = validImages[type];
            var option = Random.Range(0, options.Length);
            // Random.Range with int bounds excludes the upper bound, so option runs from 0 to
            // Length-1. For WINNER_FIRST_SET it is 0 or 1, which gives NICE (4) or FANCY (3) and
            // so sprites[4] or sprites[3].
            int index = (int) options[option];
            return sprites[index];
        }
    }
}
