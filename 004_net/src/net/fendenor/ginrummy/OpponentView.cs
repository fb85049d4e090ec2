/*
 * Shows the opponent's picture, chips, level, name, crown, flag and win streak from
 * gameModel.Opponent, and clears them all when there is no opponent. The view can also collapse.
 * Close animates it from its initial anchored position to the target that SetTargetPosition
 * computes, shrinking the view to 80% and the wings to zero and hiding the texts. Open reverses
 * this. isOpen guards both directions, and targetPosition stays at zero until SetTargetPosition
 * runs.
 */
using System.Collections;
using System.Collections.Generic;
using net.fendenor.gaminglib.util;
using net.fendenor.ginrummy.util;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace net.fendenor.ginrummy
{
	public class OpponentView : strange.extensions.mediation.impl.View {
        /// <summary>
        /// Scale of the collapsed view relative to its open size.
        /// </summary>
        private const float scaleRatio = 0.8f;
        private const float defaultAnimationDuration = 0.5f;

        [Inject] public GameModel gameModel { get; set; }
        [Inject] public PictureUtil pictureUtil { get; set; }

        
        public RawImage userImage;
        public Image shadowImage;
        public TextMeshProUGUI chipsText;
        public TextMeshProUGUI chipsHeaderText;
        public TextMeshProUGUI levelText;
        public TextMeshProUGUI levelHeaderText;
        public TextMeshProUGUI nameText;
        public RectTransform wingsTransform;
        public Transform placeholder;

        [SerializeField] private Flag flag;
        [SerializeField] private Crown crown;
        [SerializeField] private WinStreak winStreak;

        /// <summary>
        /// initialPosition is the open position captured in Awake; targetPosition is the collapsed
        /// position.
        /// </summary>
        Vector2 initialPosition;
        Vector2 targetPosition;
        /// <summary>
        /// Starts true because the view begins in its open layout.
        /// </summary>
        bool isOpen = true;

        public void Reset()
        {
            pictureUtil.ResetProfilePicture(userImage);
            chipsText.text = "";
            levelText.text = "";
            nameText.text = "";
            this.gameObject.GetComponent<UserProfileOpener>().userId = string.Empty;
            ShowCrown(null);
            ShowFlag(null);
            ShowWinStreak(null);
            // The crown is also hidden explicitly after ShowCrown(null).
            if (crown != null)
            {
                crown.Hide();
            }
        }

        protected override void Awake()
        {
            base.Awake();
            // Read in Awake, before any Toggle can move the view, so it holds the open layout
            // position.
            initialPosition = (this.gameObject.transform as RectTransform).anchoredPosition;
        }

        private void ShowCrown(User user)
        {
            if (crown == null)
            {
                return;
            }

            crown.Show(user, CrownSize.Default);
        }

        private void ShowFlag(User user)
        {
            if (flag == null)
            {
                return;
            }
            flag.Show(user);
        }

        public void ShowWinStreak(User user)
        {
            if (winStreak == null)
            {
                return;
            }
            winStreak.Show(user);
        }

        /// <summary>
        /// Passing false refreshes everything else and leaves the currently shown win streak in
        /// place.
        /// </summary>
        public void UpdateOpponent(bool shouldUpdateWinStreak = true)
        {
            User opponent = gameModel.Opponent;

            if (opponent == null)
            {
                Reset();
                return;
            }

            pictureUtil.RequestUserIdProfilePicture(opponent.uid, userImage);
            chipsText.text = opponent.chips.GetFormattedChipString();
            levelText.text = opponent.level.ToString();
            nameText.text = opponent.name;
            this.gameObject.GetComponent<UserProfileOpener>().userId = gameModel.Opponent.uid.ToString();

            ShowCrown(opponent);
            ShowFlag(opponent);
            if (shouldUpdateWinStreak)
            {
                ShowWinStreak(opponent);
            }
        }

        public void Close(float duration = defaultAnimationDuration)
        {
            // Coroutines cannot start on an inactive object, so in that case Close does nothing
            // and isOpen stays unchanged.
            if (isOpen && gameObject.activeInHierarchy)
            {
                StartCoroutine(Toggle(false, duration));
            }
        }

        public void Open(float duration = defaultAnimationDuration)
        {
            if (!isOpen && gameObject.activeInHierarchy)
            {
                // A zero or negative duration snaps straight to the open layout instead of running
                // the coroutine.
                if (duration > 0)
                {
                    StartCoroutine(Toggle(true, duration));
                }
                else
                {
                    RectTransform rectTransform = gameObject.transform as RectTransform;
                    rectTransform.anchoredPosition = initialPosition;
                    rectTransform.localScale = Vector3.one;
                    wingsTransform.localScale = Vector3.one;
                    ActivateTexts(true);
                    isOpen = true;
                }
            }
        }

        public void SetTargetPosition()
        {
            // Converts the placeholder's world position to a viewport y (0 at the bottom, 1 at the
            // top), then to a negative offset of (1 - y) times the canvas height, raised by half
            // the collapsed height. Example: canvas 1920, viewport y 0.25, height 200 gives
            // -(0.75*1920) + 200*0.5*0.8 = -1440 + 80 = -1360, with x fixed at 0.
            float canvasHeight = ViewUtil.GetCanvasSize().y;
            float selfSizeDeltaY = (this.gameObject.transform as RectTransform).sizeDelta.y;
            Vector2 realViewportCenter = GinCamera.MainCamera.WorldToViewportPoint(placeholder.position);
            targetPosition = new Vector2(0, -(1.0f - realViewportCenter.y) * canvasHeight + selfSizeDeltaY * 0.5f * scaleRatio);
        }

        IEnumerator Toggle(bool isOpening, float duration)
        {
            float currentDuration = 0;
            RectTransform selfTransform = this.gameObject.transform as RectTransform;
            // Opening runs from the target back to the initial position; closing runs the other
            // way.
            Vector2 startPosition = isOpening ? targetPosition : initialPosition;
            Vector2 endPosition = isOpening ? initialPosition : targetPosition;
            if (!isOpening)
            {
                // Texts hide at the start of a close and reappear only at the end of an open.
                ActivateTexts(false);
            }
            while (currentDuration <= duration)
            {
                // ratio climbs from 0 to 1 over the duration, and toggleRatio runs the other way
                // when closing, so the wings shrink from 1 to 0.
                float ratio = duration > 0 ? currentDuration / duration : 1.0f;
                float toggleRatio = isOpening ? ratio : 1.0f - ratio;
                wingsTransform.localScale = new Vector3(toggleRatio, toggleRatio, 1);
                // Maps toggleRatio onto 0.8..1: at toggleRatio 0.5 the scale is 0.8 + 0.5*0.2 =
                // 0.9.
                float selfScaleRatio = scaleRatio + toggleRatio * (1.0f - scaleRatio);
                selfTransform.localScale = new Vector3(selfScaleRatio, selfScaleRatio, 1);
                selfTransform.anchoredPosition = Vector2.Lerp(startPosition, endPosition, ratio);
                currentDuration += Time.deltaTime;
                yield return null;
            }
            // Time advances in frame steps, so the loop can end short of ratio 1; the final scale
            // and position are set exactly here.
            float finalScale = isOpening ? 1.0f : scaleRatio;
            selfTransform.localScale = new Vector3(finalScale, finalScale, 1);
            selfTransform.anchoredPosition = endPosition;
            if (isOpening)
            {
                ActivateTexts(true);
            }
            // isOpen changes only after the animation completes, so during the animation it still
            // reports the previous state.
            isOpen = isOpening;
        }

        void ActivateTexts(bool isActive)
        {
            chipsText.gameObject.SetActive(isActive);
            chipsHeaderText.gameObject.SetActive(isActive);
            levelText.gameObject.SetActive(isActive);
            levelHeaderText.gameObject.SetActive(isActive);
            nameText.gameObject.SetActive(isActive);
        }
    }
}
