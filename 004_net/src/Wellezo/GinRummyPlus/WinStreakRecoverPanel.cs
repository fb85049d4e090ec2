/*
 * Shows a timed, slide-down offer to restore a lost win streak for gems, and handles the outcome.
 * Show fills the button from the user model's recover response, slides the panel in and starts a
 * 30-second countdown. Accepting dispatches a recover request and waits for one result. If the
 * user lacks gems, the buy-coins widget opens, and purchase and user-info signals are watched so
 * the request can be retried once gems cover the cost. Timeout, success, failure, the close button
 * and leaving a game scene all end in ResetAndClose, which drops listeners, stops the countdown
 * and slides the panel away.
 */
using System.Collections.Generic;
using DG.Tweening;
using Facebook.Unity;
using MovementEffects;
using net.fendenor.gaminglib.logger;
using net.fendenor.ginrummy;
using net.fendenor.ginrummy.billing;
using net.fendenor.ginrummy.director;
using net.fendenor.ginrummy.extensions;
using net.fendenor.ginrummy.signals;
using strange.extensions.mediation.impl;
using TMPro;
using UnityEngine;

namespace Wellezo.GinRummyPlus
{
    public class WinStreakRecoverPanel : View, ITopSlider, SceneListener
    {
        public static readonly string TAG = "WinStreakRecoverPanel";
    
        [Inject] public UserModel UserModel { get; set; }
        [Inject] public IPeakLogger PeakLogger { get; set; }
        [Inject] public INotificationManager NotificationManager { get; set; }
        [Inject] public UserInfoChangeSignal UserInfoChangeSignal { get; set; }
        [Inject] public WinStreakRecoverSignal WinStreakRecoverSignal { get; set; }
        [Inject] public TopSliderOpeningSignal TopSliderOpeningSignal { get; set; }
        [Inject] public StartPurchaseProductSignal StartPurchaseProductSignal { get; set; }
        [Inject] public WinStreakRecoverRequestSignal WinStreakRecoverRequestSignal { get; set; }
        [Inject] public BuyCoinsWidgetManuallyClosedSignal BuyCoinsWidgetManuallyClosedSignal { get; set; }
        [Inject] public CloseBuyCoinsWidgetSignal CloseBuyCoinsWidgetSignal { get; set; }
        [Inject] public PurchaseFailedSignal PurchaseFailedSignal { get; set; }
        [Inject] public WinStreakAnalytics WinStreakAnalytics { get; set; }
        
        [SerializeField] private CanvasGroup mainCanvasGroup;
        [SerializeField] private TextMeshProUGUI countdownLabel;
        [SerializeField] private RectTransform mainRectTransform;
        [SerializeField] private WinStreakRecoverButton recoverButton;

        /// <summary>
        /// Offer snapshot taken in Show; its gemsToContinue is the threshold OnUserInfoChange
        /// checks after a purchase.
        /// </summary>
        private WinStreakShowRecoverResponse winStreakShowRecoverResponse;

        /// <summary>
        /// One analytics payload, fixed to the table location, is reused for every event this panel
        /// sends.
        /// </summary>
        private readonly WinStreakAnalytics.RecoverAnalyticsDataContainer data = new WinStreakAnalytics.RecoverAnalyticsDataContainer
        {
            location = WinStreakAnalytics.Location.Table
        };

        private const float ToggleAnimationSpeed = 0.33f;
        /// <summary>
        /// Countdown length in seconds; the label counts down from this value to 0.
        /// </summary>
        private const int PanelDuration = 30;

        private int remainingTime;
        private CoroutineHandle countdownHandle;

        /// <summary>
        /// Set by SendRecoverRequest and read by the success event, so analytics can tell whether
        /// the recovery followed a purchase.
        /// </summary>
        private bool sentRecoverAfterPurchase;
        public bool IsOpen { get; private set; }

        public void Show()
        {
            // With no unused recover chance the panel stays hidden; ResetAndClose clears the
            // chance unless it runs because a game scene is unloading.
            if (!UserModel.HasWinStreakRecoverChance)
            {
                return;
            }
            winStreakShowRecoverResponse = UserModel.winStreakShowRecoverResponse;
            this.GameSceneUnregister();
            this.GameSceneRegister();
            recoverButton.SetData(winStreakShowRecoverResponse.winsCount, winStreakShowRecoverResponse.gemsToContinue);
            SendSeenEvent();
            AnimateOpening();

            // A countdown that is already running keeps its remaining time instead of restarting;
            // each stop shown here resets the handle to default.
            if (countdownHandle == default(CoroutineHandle))
            {
                countdownHandle = Timing.RunCoroutine(Countdown());
            }
        }

        private void AnimateOpening()
        {
            PeakLogger.I("Showing win streak recover panel.");
            TopSliderOpeningSignal.Dispatch(this);
            IsOpen = true;
            mainCanvasGroup.alpha = 1f;
            mainCanvasGroup.blocksRaycasts = true;

            // Killing an unfinished close slide keeps its OnComplete from firing later and hiding
            // the panel that is now reopening.
            if (mainRectTransform.DOIsTweening())
            {
                mainRectTransform.DOKill();
            }

            // Anchored Y 0 is the shown position; SlideToClose moves the panel to 350.
            mainRectTransform.DOAnchorPosY(0f, ToggleAnimationSpeed).SetEase(Ease.OutCubic);
        }

        private IEnumerator<float> Countdown()
        {
            // Each run starts from PanelDuration. For example, after 30 one-second waits the label
            // reads 0 and OnTimeout fires.
            remainingTime = PanelDuration;
            countdownLabel.text = remainingTime.ToString();
            while (remainingTime > 0)
            {
                yield return Timing.WaitForSeconds(1f);
                remainingTime -= 1;
                countdownLabel.text = remainingTime.ToString();
            }
            OnTimeout();
        }

        private void OnTimeout()
        {
            PeakLogger.I("WRSPanel::OnTimeOut");
            SendFailEvent("time_out");
            ResetAndClose();
            // Also closes the buy-coins widget, which may still be open if time ran out during the
            // not-enough-gems flow.
            CloseBuyCoinsWidgetSignal.Dispatch();
        }

        public void OnRecoverButtonPressed()
        {
            SendRecoverRequest();
            SendRecoverClickedEvent(true);
        }

        private void SendRecoverRequest(bool withPurchase = false)
        {
            PeakLogger.I("WRSPanel::SendRecoverRequest");
            // The button press passes false; the retry after a purchase passes true.
            sentRecoverAfterPurchase = withPurchase;
            WinStreakRecoverRequestSignal.Dispatch();
            // AddOnce removes the listener after its first call, so each request gets one
            // OnRecoverResult.
            WinStreakRecoverSignal.AddOnce(OnRecoverResult);
        }

        public void OnCloseButtonPressed()
        {
            SendRecoverClickedEvent(false);
            ResetAndClose();
        }

        private void OnRecoverResult(int errorCode)
        {
            // Code 0 means success, 1 means there is no streak to recover, and 2 means not enough
            // gems; any other code leaves the panel open and sends no event.
            switch (errorCode)
            {
                case 0:
                    SendSuccessEvent();
                    ResetAndClose();
                    NotificationManager.ShowNotification("CONGRATULATIONS, YOU SUCCESSFULLY BROUGHT BACK YOUR WINNING STREAK SERIES!", Notification.defaultTimeout);
                    break;
                case 1:
                    SendFailEvent("no_win_streak");
                    ResetAndClose();
                    NotificationManager.ShowNotification("Sorry, something went wrong while recovering your win streak.", Notification.defaultTimeout);
                    break;
                case 2:
                    SendFailEvent("not_enough");
                    // The panel stays open and the countdown keeps running while the user may buy
                    // gems.
                    ShowBuyCoins();
                    break;

            }
        }

        private void ShowBuyCoins()
        {
            PeakLogger.I("WRSPanel::ShowBuyCoins");
            // These listeners stay attached until ResetAndClose or a manual close of the widget
            // removes them; OnStartPurchase removes only its own.
            UserInfoChangeSignal.AddListener(OnUserInfoChange);
            StartPurchaseProductSignal.AddListener(OnStartPurchase);
            BuyCoinsWidgetManuallyClosedSignal.AddListener(OnBuyCoinsClosedManually);
            PurchaseFailedSignal.AddListener(OnPurchaseFailed);
            UserModel.purchaseModel = new PurchaseModel("table", "win_streak_bring_back", "not_enough");
            BuyCoinsWidget.PresentBuyCoinsWidget("win_streak_bring_back", true);
        }

        private void OnUserInfoChange (UserInfoChangeResponse response, bool arg2)
        {
            // With no user loaded, the offer is dropped and the chance is spent.
            if (UserModel.user == null)
            {
                ResetAndClose ();
                return;
            }

            if (!UserModel.IsMe(response.user.uid))
            {
                return;
            }

            // For example, with gemsToContinue 50, a change that leaves the user at 60 gems sends
            // the flagged retry, while 40 gems waits for another change.
            if (UserModel.user.gems >= winStreakShowRecoverResponse.gemsToContinue)
            {
                PeakLogger.I("WRSPanel::UserInfoChange");
                ConsumeRecoverChance();
                SendRecoverRequest(true);
            }
        }

        private void ConsumeRecoverChance()
        {
            UserModel.HasWinStreakRecoverChance = false;
            PeakLogger.I("ShowRecoverResponse is consumed.");
        }

        private void OnStartPurchase(DeveloperPayload obj)
        {
            PeakLogger.I("WRSPanel::OnStartPurchase");
            // Once a purchase starts, the chance is spent and the countdown stops, so no timeout
            // follows. The user-info listener stays attached to send the request when the gems
            // arrive.
            StartPurchaseProductSignal.RemoveListener(OnStartPurchase);
            ConsumeRecoverChance();
            Timing.KillCoroutines(countdownHandle);
            countdownHandle = default(CoroutineHandle);
            SlideToClose();
        }

        private void OnPurchaseFailed(BillingUnityLibraries.helpers.ErrorCode obj)
        {
            SendFailEvent("purchase_failed");
            ResetAndClose();
        }

        private void OnBuyCoinsClosedManually()
        {
            PeakLogger.I("WRSPanel::OnBuyCoinsClosedManually");
            UserInfoChangeSignal.RemoveListener(OnUserInfoChange);
            StartPurchaseProductSignal.RemoveListener(OnStartPurchase);
            PurchaseFailedSignal.RemoveListener(OnPurchaseFailed);
            BuyCoinsWidgetManuallyClosedSignal.RemoveListener(OnBuyCoinsClosedManually);
            // After the widget is dismissed without buying, the panel slides back in and its
            // countdown is still running.
            AnimateOpening();
        }

        public void SlideToClose()
        {
            PeakLogger.I("WRSPanel::SlideToClose");
            IsOpen = false;

            if (mainRectTransform.DOIsTweening())
            {
                mainRectTransform.DOKill();
            }

            // The panel turns invisible and stops catching input only when the slide finishes, so
            // a reopening that kills this tween leaves the panel visible.
            mainRectTransform.DOAnchorPosY(350f, ToggleAnimationSpeed).OnComplete(() =>
            {
                mainCanvasGroup.alpha = 0f;
                mainCanvasGroup.blocksRaycasts = false;
            });
        }

        public void Close()
        {
        }

        /// <summary>
        /// Shared close path: clears listeners and scene registration, stops the countdown and,
        /// unless shouldConsume is false, spends the recover chance before sliding out.
        /// </summary>
        private void ResetAndClose(bool shouldConsume = true)
        {
            PeakLogger.I("WRSPanel::ResetAndClose");
            this.GameSceneUnregister();
            UserInfoChangeSignal.RemoveListener(OnUserInfoChange);
            BuyCoinsWidgetManuallyClosedSignal.RemoveListener(OnBuyCoinsClosedManually);
            StartPurchaseProductSignal.RemoveListener(OnStartPurchase);
            PurchaseFailedSignal.RemoveListener(OnPurchaseFailed);
            Timing.KillCoroutines(countdownHandle);
            countdownHandle = default(CoroutineHandle);
            if (shouldConsume)
            {
                ConsumeRecoverChance();
            }

            SlideToClose();
        }

        private void SendSeenEvent()
        {
            WinStreakAnalytics.SendRecoverSeenEvent(data);
        }

        private void SendRecoverClickedEvent(bool didAccept)
        {
            // didAccept is true from the recover button and false from the close button.
            WinStreakAnalytics.SendRecoverClickedEvent(data, didAccept);
        }

        private void SendSuccessEvent()
        {
            WinStreakAnalytics.SendRecoverSuccessEvent(data, sentRecoverAfterPurchase);
        }

        private void SendFailEvent(string reason)
        {
            WinStreakAnalytics.SendRecoverFailEvent(data, reason);
        }

        /// <summary>
        /// Reports the same state as IsOpen through the ITopSlider interface.
        /// </summary>
        public bool isSliderOpen()
        {
            return IsOpen;
        }

        public void SceneLoading(SceneMeta.Type type)
        {
        }

        public void SceneLoaded(SceneMeta.Type type, float sceneLoadDuration)
        {
        }

        public void SceneShown(SceneMeta.Type type)
        {
        }

        public void SceneUnloading(SceneMeta.Type type)
        {
            // Leaving a game scene closes the panel without spending the chance, so a later Show
            // can offer it again.
            if (type.IsGame())
            {
                ResetAndClose(false);
            }
        }

        public void SceneUnloaded(SceneMeta.Type type)
        {
        }
    }
}
