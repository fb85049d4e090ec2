/*
 * Runs the end-of-game win popup. Initialize stores the game's data, hides every visual part,
 * picks the brag or leave-table button by guest status, fills in any chest result and starts the
 * countdown. Activation then plays a chained sequence of avatar, crown, banner with chip count,
 * buttons and win streak, each driven by a progress delegate. Whether a chest was won, read from
 * popupData, decides which chips container and text every step uses, so popupData must be set
 * before any step runs. The flame sound can start in the avatar step or the win streak step, and
 * it is stopped on deactivation.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using MovementEffects;
using net.fendenor.gaminglib.util;
using net.fendenor.ginrummy.signals;
using net.fendenor.ginrummy.util;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace net.fendenor.ginrummy
{
    public class WinPopup : Popup
    {
        [Inject]
        public UserModel userModel { get; set; }

        [Inject]
        public ShareHelper shareHelper { get; set; }

        [Inject]
        public ChestModel ChestModel { get; set; }

        [Inject]
        public INotificationManager NotificationManager { get; set; }

        [SerializeField]
        private PlayerAvatar playerAvatar;

        [SerializeField]
        private Image sunshine;

        [SerializeField]
        private Image crown;

        [SerializeField]
        private Mask bannerMask;

        [SerializeField]
        private Button bragButton;

        [SerializeField]
        private Button leaveTableButton;

        [SerializeField]
        private RectTransform buttons;

        [SerializeField]
        private TextMeshProUGUI countdownText;

        [SerializeField]
        [Header("Chips Only")]
        private RectTransform chipsOnly;

        [SerializeField]
        private TextMeshProUGUI chipsOnlyText;

        [SerializeField]
        [Header("Chips and Chest")]
        private RectTransform chipsWithChest;

        [SerializeField]
        private TextMeshProUGUI chipsWithChestText;

        [SerializeField]
        private TextMeshProUGUI chestText;

        [SerializeField]
        private Image chestIcon;

        [SerializeField]
        private SpriteDatabase chestSprites;

        [SerializeField]
        private AnimationCurve buttonBounce;

        [SerializeField]
        private RectTransform profileContainer;

        [SerializeField]
        private Animator WinStreakFlameAnimator;

        [SerializeField]
        private WinStreakText winStreakText;

        /// <summary>
        /// Input for Initialize. timeout feeds the base countdown and isGuest picks the buttons.
        /// chest and gameId drive the chest display and the claim check, and the opponent fields
        /// and gameScore go to the share call in Brag.
        /// </summary>
        public struct WinPopupData
        {
            public string opponentUid;
            public string opponentName;
            public string gameScore;
            public long chipAmount;
            public float timeout;
            public bool isGuest;
            public UserChest chest;
            public int gameId;
        }

        private static readonly int winStreakAnimatorStateHash = Animator.StringToHash("state");

        /// <summary>
        /// Invoked after Dismiss in OnTimeOut. The close, back and brag actions also go through
        /// OnTimeOut.
        /// </summary>
        public Action onTimeout;
        /// <summary>
        /// Public and not assigned in this class; LeaveTableButtonPressed dispatches it.
        /// </summary>
        public LeaveTableRequestSignal leaveTableRequestSignal;

        private WinPopupData popupData;
        private CoroutineHandle flameLoop;

        /// <summary>
        /// A chest counts as won when its chestType is non-empty. This result picks between the
        /// chips-only and chips-with-chest layouts.
        /// </summary>
        private bool DidWinChest()
        {
            return !string.IsNullOrEmpty(this.popupData.chest.chestType);
        }

        public void Initialize(WinPopupData popupData)
        {
            // Awake runs here explicitly, before the view reset and the setup below.
            Awake();

            winStreakText.ResetView();

            timeout = popupData.timeout;
            // popupData is stored before GetChipsText and SetChestIconAndText run, because they
            // read the chest from the field, not from the parameter.
            this.popupData = popupData;
            DisablePopupObjects();
            SelectActiveButtons(popupData);
            // The chips text starts at 0 so the count-up begins from zero.
            GetChipsText().text = "0";
            SetChestIconAndText();
            StartTimeout();
        }

        public void SetChestIconAndText()
        {
            if (!DidWinChest())
            {
                return;
            }

            string chestType = this.popupData.chest.chestType;
            // Whether the chest fits is checked per gameId. When it cannot be claimed, each type
            // shows its disabled sprite and the same full-storage text. Any chestType other than
            // the four below leaves the icon and the text as they were.
            bool theChestCanBeClaimedByCurrentUser = this.ChestModel.CanChestBeClaimed(this.popupData.gameId);
            if (chestType.Equals("FREE"))
            {
                if (theChestCanBeClaimedByCurrentUser)
                {
                    chestIcon.sprite = this.chestSprites.GetSprite("freeChestIcon");
                    chestText.text = "FREE SAFE";
                }
                else
                {
                    chestIcon.sprite = this.chestSprites.GetSprite("freeChestIconDisabled");
                    chestText.text = "Safe Boxes Full!";
                }
            }
            else if (chestType.Equals("BRONZE"))
            {
                if (theChestCanBeClaimedByCurrentUser)
                {
                    chestIcon.sprite = this.chestSprites.GetSprite("bronzeChestIcon");
                    chestText.text = "BRONZE SAFE";
                }
                else
                {
                    chestIcon.sprite = this.chestSprites.GetSprite("bronzeChestIconDisabled");
                    chestText.text = "Safe Boxes Full!";
                }
            }
            else if (chestType.Equals("SILVER"))
            {
                if (theChestCanBeClaimedByCurrentUser)
                {
                    chestIcon.sprite = this.chestSprites.GetSprite("silverChestIcon");
                    chestText.text = "SILVER SAFE";
                }
                else
                {
                    chestIcon.sprite = this.chestSprites.GetSprite("silverChestIconDisabled");
                    chestText.text = "Safe Boxes Full!";
                }
            }
            else if (chestType.Equals("GOLD"))
            {
                if (theChestCanBeClaimedByCurrentUser)
                {
                    chestIcon.sprite = this.chestSprites.GetSprite("goldenChestIcon");
                    chestText.text = "GOLD SAFE";
                }
                else
                {
                    chestIcon.sprite = this.chestSprites.GetSprite("goldenChestIconDisabled");
                    chestText.text = "Safe Boxes Full!";
                }
            }
        }

        /// <summary>
        /// Every element that the activation steps reveal starts hidden; each step switches its own
        /// element on as it animates in.
        /// </summary>
        private void DisablePopupObjects()
        {
            playerAvatar.gameObject.SetActive(false);
            sunshine.gameObject.SetActive(false);
            crown.gameObject.SetActive(false);
            bannerMask.gameObject.SetActive(false);
            buttons.gameObject.SetActive(false);
            chipsOnly.gameObject.SetActive(false);
            chipsWithChest.gameObject.SetActive(false);
        }

        private void SelectActiveButtons(WinPopupData popupData)
        {
            // Guests get only the leave-table button. Other players get the brag button, made
            // interactable here because Brag disables it.
            if (popupData.isGuest)
            {
                bragButton.gameObject.SetActive(false);
                leaveTableButton.gameObject.SetActive(true);
            }
            else
            {
                bragButton.gameObject.SetActive(true);
                bragButton.interactable = true;
                leaveTableButton.gameObject.SetActive(false);
            }
        }

        protected override void OnCountdown(float remainingTime)
        {
            // Rounds down, so 4.7 seconds left shows 4.
            countdownText.text = Mathf.FloorToInt(remainingTime).ToString();
        }

        /// <summary>
        /// Close, the back button and brag all end here, so onTimeout runs for them as well as for
        /// a real timeout. It is skipped when unassigned.
        /// </summary>
        protected override void OnTimeOut()
        {
            Dismiss();
            if (onTimeout != null)
            {
                onTimeout();
            }
        }

        public override void HandleBackButton()
        {
            ClosePopup();
        }

        public void ClosePopup()
        {
            OnTimeOut();
        }

        public void Brag()
        {
            // Disabled before sharing so a second press cannot share again; the popup then closes
            // the same way as on timeout.
            bragButton.interactable = false;
            shareHelper.ShareWin(popupData.opponentUid, popupData.opponentName, popupData.gameScore);
            ClosePopup();
        }

        public void LeaveTableButtonPressed()
        {
            // Dismisses without going through OnTimeOut, so onTimeout is not invoked on this path.
            leaveTableRequestSignal.Dispatch();
            Dismiss();
        }

        protected override void OnActivate()
        {
            playerAvatar.LoadImage(userModel.user.uid);
        }

        protected override IEnumerator ActivateAnimation()
        {
            // Scale is reset to one so the steps animate at full size. The chain lists a 0.25 s
            // delay, then the avatar, crown and banner steps, 0.5 s before the buttons and 0.25 s
            // before the win streak. ChipCountUp is joined with the chain's minus operator instead
            // of plus.
            transform.localScale = Vector3.one;
            yield return new CoroutineChain(StartCoroutine) + 0.25f +
                         ShowAvatar() +
                         ShowCrown() +
                         RevealBannerChipsSunshine() - ChipCountUp() +
                         0.5f +
                         ShowButtons() +
                         0.25f + ShowWinStreak();
        }

        protected override IEnumerator DeactivateAnimation()
        {
            // There is no closing animation: the flame and music stop, the close sound plays and
            // the popup is reported dismissed at once.
            StopFlameSound();
            audioManager.StopMusic("Win Popup Music");
            audioManager.PlaySfx("Popup close", true);

            OnDismiss();
            popupManager.PopupDismissed(this);
            yield return null;
        }

        private IEnumerator ShowWinStreak()
        {
            if (userModel.user == null)
            {
                yield break;
            }

            // The streak text animates only when the model flags it. Recording
            // latestAnimatedWinStreak and clearing the flag stops the same count from animating
            // again on a later popup until the flag is set again.
            if (userModel.ShouldAnimateWinStreak)
            {
                winStreakText.Animate(userModel.user.winLoseCount);
                userModel.latestAnimatedWinStreak = userModel.user.winLoseCount;
                userModel.ShouldAnimateWinStreak = false;
            }

            // A count of exactly 3 starts the flame here. Counts above 3 already started it in
            // ShowAvatar, so the two checks never both start the sound in one sequence.
            if (userModel.user.winLoseCount == 3
                && WinStreakFlameAnimator != null)
            {
                WinStreakFlameAnimator.SetInteger(winStreakAnimatorStateHash, 1);
                PlayFlameSound();
            }

            yield return null;
        }

        private void PlayFlameSound()
        {
            flameLoop = Timing.RunCoroutine(FlameSound());
        }

        /// <summary>
        /// No initial delay here: the start clip plays at once with looping on, and the loop clip
        /// plays at 1 s and then every 2.3 s until StopFlameSound kills the coroutine.
        /// </summary>
        private IEnumerator<float> FlameSound()
        {
            audioManager.PlaySfx("WinStreak Flame Start", loop: true);
            yield return Timing.WaitForSeconds(1f);
            while (true)
            {
                audioManager.PlaySfx("WinStreak Flame Loop");
                yield return Timing.WaitForSeconds(2.3f);
            }
        }

        private void StopFlameSound()
        {
            // A default handle means the flame never started, as with a streak below 3, so no
            // sounds are stopped.
            if (flameLoop == default(CoroutineHandle))
            {
                return;
            }

            Timing.KillCoroutines(flameLoop);
            audioManager.StopSfx("WinStreak Flame Start");
            audioManager.StopSfx("WinStreak Flame Loop");
        }

        private IEnumerator ShowAvatar()
        {
            playerAvatar.gameObject.SetActive(true);
            PeakCoroutine appear = new PeakCoroutine(delegate(float t)
            {
                // EaseOut with power 2 gives 1-(t-1)^2. At t = 0.5 that is 0.75, so the avatar is
                // at scale 1.5 of its final 2 and 75% opaque.
                t = EaseOut(t, 2f);
                playerAvatar.transform.localScale = Vector3.Lerp(Vector3.zero, Vector3.one * 2, t);
                playerAvatar.SetColor(ViewUtil.GetColorWithAlpha(Color.white, t));
            });
            // Streaks above 3 start the flame as soon as the avatar appears, earlier than the
            // exact-3 case in ShowWinStreak.
            if (userModel.user.winLoseCount > 3
                && WinStreakFlameAnimator != null)
            {
                WinStreakFlameAnimator.SetInteger(winStreakAnimatorStateHash, 1);
                PlayFlameSound();
            }

            yield return ViewUtil.BaseCoroutine(appear, 0.4f);
        }

        private IEnumerator ShowCrown()
        {
            audioManager.PlaySfx("Win popup crown", true);
            crown.gameObject.SetActive(true);
            PeakCoroutine appear = new PeakCoroutine(delegate(float t)
            {
                // Squaring t makes the crown shrink slowly at first: at t = 0.5 the value is 0.25,
                // giving scale 8 on the way from 10 to 2 and alpha 0.25.
                t = Mathf.Pow(t, 2f);
                crown.transform.localScale = Vector3.Lerp(Vector3.one * 10, Vector3.one * 2, t);
                crown.color = ViewUtil.GetColorWithAlpha(Color.white, t);
            });
            yield return ViewUtil.BaseCoroutine(appear, 0.4f);
            // The music starts only after the crown animation completes.
            audioManager.PlayMusic("Win Popup Music");
        }

        private IEnumerator RevealBannerChipsSunshine()
        {
            RectTransform container = DidWinChest() ? chipsWithChest : chipsOnly;
            container.gameObject.SetActive(true);
            bannerMask.gameObject.SetActive(true);
            GetChipsText().gameObject.SetActive(true);
            sunshine.gameObject.SetActive(true);

            // The copied sizeDelta keeps the mask's current height, and only the width animates,
            // from 0 to 600 (300 at t = 0.5).
            Vector2 sizeDelta = bannerMask.rectTransform.sizeDelta;
            PeakCoroutine reveal = new PeakCoroutine(delegate(float t)
            {
                sizeDelta.x = Mathf.Lerp(0f, 600f, t);
                bannerMask.rectTransform.sizeDelta = sizeDelta;
                sunshine.color = ViewUtil.GetColorWithAlpha(Color.white, t);
                container.localScale = Vector3.Lerp(Vector3.zero, Vector3.one, t);
            });
            yield return ViewUtil.BaseCoroutine(reveal, 0.5f);
        }

        private TextMeshProUGUI GetChipsText()
        {
            return DidWinChest() ? chipsWithChestText : chipsOnlyText;
        }

        private IEnumerator ChipCountUp()
        {
            PeakCoroutine reveal = new PeakCoroutine(delegate(float t)
            {
                // The count is t times the amount, rounded: 2500 chips at t = 0.5 shows 1250.
                GetChipsText().text = Mathf.RoundToInt(t * popupData.chipAmount).ToString();
            });
            // Runs for 4 s. The delegate passed last writes the amount through
            // GetFormattedChipString in place of the raw number.
            yield return ViewUtil.BaseCoroutine(reveal, 4f, null,
                                                delegate
            {
                GetChipsText().text = popupData.chipAmount.GetFormattedChipString();
            });
        }

        private IEnumerator ShowButtons()
        {
            // If a chest was won but cannot be claimed, a notification tells the player before the
            // buttons appear.
            if (DidWinChest())
            {
                bool theChestCanBeClaimedByCurrentUser = this.ChestModel.CanChestBeClaimed(this.popupData.gameId);
                if (!theChestCanBeClaimedByCurrentUser)
                {
                    this.NotificationManager.ShowNotification(
                        "Sorry, you don't have enough space for this safe.\nOPEN SAFES & DON'T LET YOUR WINNING STREAK BONUS BE WASTED!");
                }
            }

            buttons.gameObject.SetActive(true);
            // The position set in the layout is the end point, and the slide starts from the
            // anchored origin. LerpUnclamped lets buttonBounce values above 1 overshoot; 1.1, for
            // example, places the buttons 10% past their final position, which makes the bounce.
            Vector2 finalPosition = buttons.anchoredPosition;
            Vector2 intialPosition = Vector2.zero;
            PeakCoroutine appear = new PeakCoroutine(
                delegate(float t)
                {
                    buttons.anchoredPosition = Vector2.LerpUnclamped(intialPosition, finalPosition, buttonBounce.Evaluate(t));
                });
            yield return ViewUtil.BaseCoroutine(appear, 0.5f);
        }

        /// <summary>
        /// Returns 1-(t-1)^pow clamped to 0..1; with pow 2, t = 0 gives 0 and t = 1 gives 1.
        /// </summary>
        private float EaseOut(float t, float pow)
        {
            return Mathf.Clamp01(-Mathf.Pow(t - 1f, pow) + 1f);
        }
    }
}
