/*
 * Builds and runs the detail popup for one chest: SetData takes a UserChest and fills sprites,
 * reward layout, texts and the action button from the state ChestModel reports. The state (Ready,
 * Countdown or NotStarted) and whether another chest is already unlocking decide what the button
 * says and which request it sends. Pressing the button dismisses the popup, waits briefly behind a
 * loading widget, then re-reads the state and dispatches an open or activate signal. Opening and
 * closing animations sequence the base popup animation with the two buttons, and a rewards tooltip
 * fades in and back out on its own.
 */
using DG.Tweening;
using System;
using System.Collections.Generic;
using strange.extensions.context.api;
using MovementEffects;
using Wellezo.GinRummyPlus.Analytics;

namespace net.fendenor.ginrummy
{
    using UnityEngine;
    using UnityEngine.UI;
    using TMPro;
    using extensions;
    using signals;

    public class ChestPopup : Popup
    {
        [SerializeField] private RectTransform selfTransform;
        [SerializeField] private Image chestBody;
        [SerializeField] private Image chestCover;
        [SerializeField] private Image chestName;

        [SerializeField] private TextMeshProUGUI chestMaxChip;
        [SerializeField] private TextMeshProUGUI chestMaxXp;
        [SerializeField] private TextMeshProUGUI chestMaxRewardCount;

        [SerializeField] private RectTransform rewardContainer;
        [SerializeField] private RectTransform chipRewardGo;
        [SerializeField] private RectTransform xpRewardGo;
        [SerializeField] private RectTransform bonusRewardGo;

        [SerializeField] private Image middleDivider;
        [SerializeField] private Image leftDivider;
        [SerializeField] private Image rightDivider;

        [SerializeField] private TextMeshProUGUI unlockInProgressText;
        [SerializeField] private Countdown countdown;
        [SerializeField] private GameObject closeButton;

        [Header("Chest Button")]
        [SerializeField] private Button openButton;
        [SerializeField] private TextMeshProUGUI buttonText;
        [SerializeField] private GameObject buttonPrice;
        [SerializeField] private TextMeshProUGUI buttonPriceText;
        [SerializeField] private Button exitButton;

        [Header("Chest Sprites")] [SerializeField]
        private SpriteDatabase chestSprites;

        [Header ("Rewards Tooltip")]
        [SerializeField] private CanvasGroup infoTooltipCg;
        [SerializeField] private RectTransform infoTooltipRt;

        /// <summary>
        /// The chest being shown; SetData must assign it before any other method runs, since they
        /// all read it.
        /// </summary>
        private UserChest chest;
        private ChestModel chestModel;
        private ChestOpenRequestSignal chestOpenRequest;
        private ChestActivateRequestSignal chestActivateRequest;
        private LoadingWidgetController loadingWidgetController;
        private LobbyModel lobbyModel;
        private ChestAnalytics chestAnalytics;
        
        /// <summary>
        /// Seconds taken off the model's remaining time before it is shown, so the on-screen
        /// countdown ends this much earlier than the model's timer.
        /// </summary>
        private const float chestOpeningDuration = 0.8f;
        
        /// <summary>
        /// The injection container fills the dependencies through these setters; the rest of the
        /// class reads only the backing fields, so injection must happen before SetData or a button
        /// press.
        /// </summary>
        [Inject]
        public ChestModel ChestModel
        {
            get { return chestModel; }
            set { chestModel = value; }
        }

        [Inject]
        public ChestOpenRequestSignal ChestOpenRequestSignal
        {
            get { return chestOpenRequest; }
            set { chestOpenRequest = value; }
        }

        [Inject]
        public ChestActivateRequestSignal ChestActivateRequestSignal
        {
            get { return chestActivateRequest; }
            set { chestActivateRequest = value; }
        }

        [Inject]
        public LoadingWidgetController LoadingWidgetController
        {
            get { return loadingWidgetController; }
            set { loadingWidgetController = value; }
        }

        [Inject]
        public LobbyModel LobbyModel
        {
            get { return lobbyModel; }
            set { lobbyModel = value; }
        }

        [Inject]
        public ChestAnalytics ChestAnalytics
        {
            get { return chestAnalytics; }
            set { chestAnalytics = value; }
        }

        /// <summary>
        /// Both buttons start at zero scale so they stay invisible until ActivateAnimation plays
        /// their opening animations after the base popup has appeared.
        /// </summary>
        protected override void OnEnable()
        {
            base.OnEnable();

            exitButton.transform.localScale = GinRummyConstants.VECTOR_ZERO;
            openButton.transform.localScale = GinRummyConstants.VECTOR_ZERO;
        }

        public void OnExitPressed()
        {
            Dismiss();
        }

        public void OnButtonPressed()
        {
            // The popup is dismissed first and the request runs through Timing, not this
            // component's StartCoroutine.
            Dismiss();
            Timing.RunCoroutine(SendOpenRequest());
        }

        /// <summary>
        /// The state is read after the 0.6 s wait, not when the button was pressed. Ready sends an
        /// open request marked as cooldown ended; Countdown sends one marked as not ended;
        /// NotStarted sends an open request if another chest is unlocking, otherwise an activate
        /// request that starts this chest's timer.
        /// </summary>
        private System.Collections.Generic.IEnumerator<float> SendOpenRequest()
        {
            loadingWidgetController.ShowLoadingWidget (10f, 0.3f);
            yield return Timing.WaitForSeconds (0.6f);
            loadingWidgetController.HideLoadingWidget();

            var state = chestModel.GetChestState (chest);
            switch (state)
            {
                case ChestState.Ready:
                    SendOpenChestRequest (true);
                    break;
                case ChestState.Countdown:
                    SendOpenChestRequest (false);
                    break;
                case ChestState.NotStarted:
                    if (IsAnotherChestActive())
                    {
                        SendOpenChestRequest (false);
                    }
                    else
                    {
                        SendActivateChestRequest();
                    }
                    break;
            }
        }

        private void SendOpenChestRequest (bool countdownEnded)
        {
            var chestOpenRequestMsg = new ChestOpenRequest
            {
                chestIndex = chest.chestOrder,
                watchedAds = false,
                clientCooldownEnded = countdownEnded,
            };
            
            chestOpenRequest.Dispatch (chestOpenRequestMsg);
        }

        private void SendActivateChestRequest()
        {
            var msg = new ChestActivateRequest
            {
                chestIndex = chest.chestOrder
            };
            
            chestActivateRequest.Dispatch (msg);
        }

        /// <summary>
        /// The order matters: ResetPopup restores the XP slot and hides dividers, tooltip and the
        /// in-progress text, so SetRewardImages and SetRewardTexts only need to switch on what each
        /// chest uses.
        /// </summary>
        public void SetData(UserChest chestData)
        {
            chest = chestData;
            Awake();
            ResetPopup();
            SetChestImages();
            SetRewardImages();
            SetRewardTexts();
            SetPopupView();
            SetCloseButton();
            SendEvents();
        }

        /// <summary>
        /// Ready sends no event; NotStarted also reports whether another chest is unlocking.
        /// </summary>
        private void SendEvents()
        {
            var state = chestModel.GetChestState (chest);
            switch (state)
            {
                case ChestState.Ready:
                    break;
                case ChestState.Countdown:
                    chestAnalytics.SendChestOpenPopupOpenedEvent (chest);
                    break;
                case ChestState.NotStarted:
                    chestAnalytics.SendChestUnlockPopupOpenedEvent (chest, IsAnotherChestActive());
                    break;
            }
        }

        /// <summary>
        /// While the chest tutorial is active the close button is hidden.
        /// </summary>
        private void SetCloseButton()
        {
            closeButton.SetActive (!lobbyModel.IsChestTutorialActive);
        }

        /// <summary>
        /// Three layouts: with no random rewards and some XP, a 480-wide container with chip at x
        /// 130 and XP at x 350 split by the middle divider; with no random rewards and no XP, a
        /// 450-wide container with the chip alone at x 225, its centre; with random rewards, a
        /// 600-wide container with chip at 103, XP at 300, both side dividers and the bonus slot.
        /// </summary>
        private void SetRewardImages()
        {
            //only chip, xp
            if (chest.randomRewardsCount == 0)
            {
                bonusRewardGo.gameObject.SetActive (false);
                if (chest.maxXPReward > 0)
                {
                    rewardContainer.sizeDelta = new Vector2 (480, 260);
                    middleDivider.enabled = true;
                    chipRewardGo.anchoredPosition = new Vector2 (130 ,-144);
                    xpRewardGo.anchoredPosition = new Vector2 (350, -144);
                }
                else
                {
                    rewardContainer.sizeDelta = new Vector2 (450, 260);
                    chipRewardGo.anchoredPosition = new Vector2 (225 ,-144);
                    xpRewardGo.gameObject.SetActive (false);
                }
            }
            else
            {
                rewardContainer.sizeDelta = new Vector2 (600, 260);
                leftDivider.enabled = true;
                rightDivider.enabled = true;
                bonusRewardGo.gameObject.SetActive (true);
                chipRewardGo.anchoredPosition = new Vector2 (103, -144);
                xpRewardGo.anchoredPosition = new Vector2(300, -144);
            }
        }

        /// <summary>
        /// Each case sets every field it touches, so the method can run again on the same popup
        /// when the countdown finishes. NotStarted shows the gem price only when another chest is
        /// active, since this chest then cannot start its own timer.
        /// </summary>
        private void SetPopupView()
        {
            var state = chestModel.GetChestState (chest);
            switch (state)
            {
                case ChestState.Ready:
                    buttonText.fontSize = 70;
                    buttonText.alignment = TextAlignmentOptions.Top;
                    buttonText.text = "OPEN";
                    countdown.gameObject.SetActive (false);
                    buttonPrice.SetActive (false);
                    break;
                case ChestState.Countdown:
                    countdown.gameObject.SetActive (true);
                    buttonText.fontSize = 40;
                    buttonText.alignment = TextAlignmentOptions.Top;
                    buttonText.text = "OPEN NOW!";
                    buttonPrice.SetActive (true);
                    // During the tutorial the price reads FREE! instead of the gem cost.
                    buttonPriceText.text = lobbyModel.IsChestTutorialActive ? "FREE!" : chest.gemsToUnlock.ToString();

                    var remainingTime = chestModel.GetCurrentRemainingTime (chest);
                    // For example, 10 s remaining in the model shows as 9.2 s.
                    countdown.SetRemainingTime (remainingTime - chestOpeningDuration);
                    countdown.StartCountdown(OnCountdownFinished);
                    break;
                case ChestState.NotStarted:
                    if (IsAnotherChestActive())
                    {
                        countdown.gameObject.SetActive (false);
                        buttonText.fontSize = 40;
                        buttonText.alignment = TextAlignmentOptions.Top;
                        buttonText.text = "OPEN NOW!";
                        buttonPrice.SetActive (true);
                        buttonPriceText.text = chest.gemsToUnlock.ToString();
                    }
                    else
                    {
                        countdown.gameObject.SetActive (false);
                        buttonText.fontSize = 60;
                        buttonText.alignment = TextAlignmentOptions.Center;
                        buttonText.text = "START!";
                        buttonPrice.SetActive (false);
                    }
                    break;
            }
        }

        /// <summary>
        /// Re-reads the state from the model and rebuilds the button for it.
        /// </summary>
        private void OnCountdownFinished()
        {
            SetPopupView();
        }

        private void ResetPopup()
        {
            xpRewardGo.gameObject.SetActive (true);
            leftDivider.enabled = false;
            middleDivider.enabled = false;
            rightDivider.enabled = false;
            unlockInProgressText.enabled = false;

            infoTooltipCg.alpha = 0;
            infoTooltipRt.localScale = new Vector3 (0, 0, 0);
        }

        private void SetRewardTexts()
        {
            // The random-reward label is only written when there are random rewards; otherwise it
            // keeps its old text, but SetRewardImages hides its slot. With a count of 1 it reads
            // "1 RANDOM\n REWARD", with 3 it reads "3 RANDOM\n REWARDS".
            chestMaxChip.text = string.Format ("UP TO\n{0}", chest.maxChipsReward.ToChipFormat());
            chestMaxXp.text = string.Format ("UP TO\n{0} XP", chest.maxXPReward);
            if (chest.randomRewardsCount != 0)
            {
                chestMaxRewardCount.text = string.Format("{0} RANDOM\n REWARD{1}",
                    chest.randomRewardsCount,
                    chest.randomRewardsCount > 1 ? "S" : string.Empty);
            }

            // For free chests and Ready chests the in-progress text is left as ResetPopup set it,
            // disabled.
            if (!chest.IsFreeChest() && chestModel.GetChestState (chest) != ChestState.Ready)
            {
                if (IsAnotherChestActive())
                {
                    unlockInProgressText.enabled = true;
                }
                else
                {
                    unlockInProgressText.enabled = false;
                }
            }
        }

        /// <summary>
        /// GetActiveChestIndex returning -1 is treated as no chest unlocking. With active index 2
        /// and this chest's order 0 the result is true; with active index 0 it is false.
        /// </summary>
        private bool IsAnotherChestActive()
        {
            var activeChestIndex = chestModel.GetActiveChestIndex();
            return activeChestIndex != -1 && activeChestIndex != chest.chestOrder;
        }

        private void SetChestImages()
        {
            // The free check comes first, so a free chest uses the free sprites whatever its
            // chestType. A type other than BRONZE, SILVER or GOLD leaves the images unchanged.
            if (chest.IsFreeChest())
            {
                chestBody.sprite = chestSprites.GetSprite("freeChestBody");
                chestCover.sprite = chestSprites.GetSprite("freeChestCoverClose");
                chestName.sprite = chestSprites.GetSprite("freeChestName");
            }
            else if (chest.chestType.Equals("BRONZE"))
            {
                chestBody.sprite = chestSprites.GetSprite("bronzeChestBody");
                chestCover.sprite = chestSprites.GetSprite("bronzeChestCoverClose");
                chestName.sprite = chestSprites.GetSprite("bronzeChestName");
            }
            else if (chest.chestType.Equals("SILVER"))
            {
                chestBody.sprite = chestSprites.GetSprite("silverChestBody");
                chestCover.sprite = chestSprites.GetSprite("silverChestCoverClose");
                chestName.sprite = chestSprites.GetSprite("silverChestName");
            }
            else if (chest.chestType.Equals("GOLD"))
            {
                chestBody.sprite = chestSprites.GetSprite("goldenChestBody");
                chestCover.sprite = chestSprites.GetSprite("goldenChestCoverClose");
                chestName.sprite = chestSprites.GetSprite("goldenChestName");
            }
        }

        protected override System.Collections.IEnumerator ActivateAnimation()
        {
            // The scale ratio is forced to 1 before the base animation runs. The tooltip then
            // starts before the exit and open buttons grow in one after the other.
            screenSizeScaleRatio = 1f;
            yield return StartCoroutine(base.ActivateAnimation());
            ShowTooltip();
            yield return StartCoroutine(OpeningAnimation(exitButton.gameObject, componentOpeningTime, 0, 1f));
            yield return StartCoroutine(OpeningAnimation(openButton.gameObject, componentOpeningTime, 0, 1f));
        }

        /// <summary>
        /// Buttons shrink first, then the base popup closes, and OnDismiss runs only after all
        /// animations have finished.
        /// </summary>
        protected override System.Collections.IEnumerator DeactivateAnimation()
        {
            yield return StartCoroutine(ClosingAnimation (exitButton.gameObject, componentClosingTime, 0f, 1f));
            yield return StartCoroutine(ClosingAnimation (openButton.gameObject, componentClosingTime, 0f, 1f));
            yield return StartCoroutine(base.DeactivateAnimation());
            OnDismiss ();
        }

        public void OnExtraInfoPressed()
        {
            ShowTooltip();
        }

        /// <summary>
        /// DOComplete(false) jumps any running tooltip tweens to their end without their callbacks,
        /// so a second press restarts cleanly. The tooltip fades and scales in over 0.4 s, stays
        /// until 3.4 s, then fades and shrinks out by 3.6 s.
        /// </summary>
        private void ShowTooltip()
        {
            infoTooltipCg.DOComplete(false);
            infoTooltipRt.DOComplete(false);
            infoTooltipCg.alpha = 0;
            infoTooltipCg.DOFade (1, 0.4f);
            infoTooltipRt.DOScale (1, 0.4f).SetEase (Ease.OutBack);
            infoTooltipCg.DOFade (0, 0.2f).SetDelay (3.4f);
            infoTooltipRt.DOScale (0, 0.2f).SetDelay (3.4f);
        }
    }
}
