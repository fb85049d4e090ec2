/*
 * Shows one lobby room as a carousel item: Initialize fills the bet range and player count from a
 * Room model, and the carousel callbacks pop either a banner or a set of menu transforms in and
 * out with scale tweens. Initialize must run before InFront, because ShowButtons scales back to
 * the sizes captured there. The shouldHideButtons flag, set by Initialize and InFront and cleared
 * by HideButtons, keeps repeated hide calls from restarting the shrink tween.
 */
using DG.Tweening;
using net.fendenor.gaminglib.util;
using UnityEngine;
using UnityEngine.UI;

namespace net.fendenor.ginrummy
{
    public class LobbyRoom : CarouselItem
    {
        private const float POP_DURATION = 0.25f;
        public Room Model { get { return model; } }

        public RoomType type;
        public TMPro.TextMeshProUGUI betRange;
        public TMPro.TextMeshProUGUI playerCount;
        public GameObject[] buttons;
        public GameObject playNowText;

        [SerializeField] private Transform[] scaleTransforms;
        [SerializeField] private Transform bannerTransform;
        [SerializeField] private Button[] menuButtons;
        [SerializeField] private Shine shine;
        [SerializeField] private NewColorManipulator colorManipulator;

        private bool showBanner;
        private bool betRangeIsSet;
        private Vector3[] originalScales = null;
        private bool shouldHideButtons;
        private Room model;

        public override float Position
        {
            get
            {
                return 0f;
            }
            set
            {
                // Maps the carousel position to a darkness level, so 0 gives 1 and 1 gives 0.5;
                // the getter always returns 0.
                float darkness = Mathf.Lerp(1f, 0.5f, value);
                colorManipulator.SetDarkness(darkness);
            }
        }

        /// <summary>
        /// Makes the menu buttons clickable again each time the object is enabled.
        /// </summary>
        void OnEnable()
        {
            SetButtonEnabled(true);
        }

        private void Start()
        {
            shine.StopShining();
        }

        public void Initialize(Room room, bool shouldShowBanner)
        {
            model = room;

            // The bet range is written only on the first call, so a later Initialize with a
            // different room keeps the first room's text.
            if (!betRangeIsSet)
            {
                betRange.text = string.Format(
                    "{0} - {1}",
                    TextUtil.GetFormattedChipString(model.minBet, ",", false, true, true, false),
                    TextUtil.GetFormattedChipString(model.maxBet, ",", false, true, true, false));
                betRangeIsSet = true;
            }

            if (shouldShowBanner)
            {
                showBanner = true;
            }
            else
            {
                showBanner = false;
            }

            // TextMeshPro's SetText puts model.users in place of {0}.
            playerCount.SetText("{0} players", model.users);

            shouldHideButtons = true;
            SetOriginalScales();
        }

        private void SetOriginalScales()
        {
            // Scales are saved only once, before any tween has shrunk them. Saving them after a
            // hide would store zero, and the buttons would never reappear.
            if (originalScales == null)
            {
                originalScales = new Vector3[scaleTransforms.Length];
                for (int i = 0; i < scaleTransforms.Length; i++)
                {
                    originalScales[i] = scaleTransforms[i].localScale;
                }
            }
        }

        public override void InFront()
        {
            shouldHideButtons = true;

            if (showBanner)
            {
                ShowBanner();
            }
            else
            {
                ShowButtons();
                // The shine only runs in button mode, and it is stopped again when the carousel
                // moves.
                shine.StartShining();
            }
        }

        public override void InBack()
        {
            HideButtons();
        }

        /// <summary>
        /// Carousel has started moving, so hide the current item, until it comes to the foreground again
        /// </summary>
        public override void CarouselMoved()
        {
            shine.StopShining();

            if (showBanner)
            {
                HideBanner();
            }
            else
            {
                HideButtons();
            }
        }

        public void SetButtonEnabled(bool isEnabled)
        {
            int menuButtonCount = menuButtons.Length;
            for (int i = 0; i < menuButtonCount; i++)
            {
                menuButtons[i].interactable = isEnabled;
            }
        }

        #region banner

        private void ShowBanner()
        {
            // DOComplete jumps any running tween on this transform to its end, so an unfinished
            // opposite tween cannot fight the new one.
            bannerTransform.DOComplete();
            bannerTransform.DOScale(1f, POP_DURATION).SetEase(Ease.OutBack);
        }

        private void HideBanner()
        {
            bannerTransform.DOComplete();
            bannerTransform.DOScale(0f, POP_DURATION).SetEase(Ease.InBack);
        }

        #endregion

        #region normal room menus

        private void HideButtons()
        {
            // The guard skips the shrink when the buttons are already hidden. InFront sets the
            // flag again so that the next hide takes effect.
            if (shouldHideButtons)
            {
                for (int i = 0; i < scaleTransforms.Length; i++)
                {
                    scaleTransforms[i].DOComplete();
                    scaleTransforms[i].DOScale(0f, POP_DURATION).SetEase(Ease.InBack);
                }
                shouldHideButtons = false;
            }
        }

        private void ShowButtons()
        {
            int length = scaleTransforms.Length;
            for (int i = 0; i < length; i++)
            {
                scaleTransforms[i].DOComplete();
                // Buttons grow back to their saved scales rather than 1, and OutBack overshoots
                // slightly for a pop effect.
                scaleTransforms[i].DOScale(originalScales[i], POP_DURATION).SetEase(Ease.OutBack);
            }
        }

        #endregion

    }

}
