/*
 * Connects the tournament scene's view to the rest of the game through injected signals, models
 * and services. View actions call the public Send and Show methods, which dispatch request
 * signals, record analytics or open popups, notifications and the buy-coins screen. Incoming
 * signals arrive through listeners added in OnRegister and removed in OnDestroy, and most handlers
 * just forward the payload to the view. Some handlers also update shared state: they send the
 * player back to the lobby, manage the loading widget during reconnects, or resume a pending
 * buy-lives flow. That flow is keyed on the static
 * TournamentBuyLivesOnGoingCommand.OnGoingProcessToBuyHeartData.
 */
using System;
using BillingUnityLibraries.helpers;
using Facebook.Unity;
using net.fendenor.ginrummy.billing;
using net.fendenor.ginrummy.commands;
using net.fendenor.ginrummy.director;
using net.fendenor.ginrummy.signals;
using net.fendenor.gaminglib.audio;
using net.fendenor.gaminglib.logger;
using net.fendenor.ginrummy.util;
using strange.extensions.injector.api;
using strange.extensions.mediation.impl;
using UnityEngine;
using Wellezo.GinRummyPlus.Analytics;

namespace net.fendenor.ginrummy.tournament
{
    public class TournamentSceneMediator : Mediator
    {
        /// <summary>
        /// Every dependency is property-injected by the StrangeIoC container, which fills these
        /// properties before OnRegister runs, so no handler checks them for null.
        /// </summary>
        [Inject] public GameModel GameModel { get; set; }
        [Inject] public UserModel UserModel { get; set; }
        [Inject] public TournamentStartRequestSignal TournamentStartRequestSignal { get; set; }
        [Inject] public TournamentPlayRequestSignal TournamentPlayRequestSignal { get; set; }
        [Inject] public TournamentLeaveRequestSignal TournamentLeaveRequestSignal { get; set; }
        [Inject] public TournamentLeaveSignal TournamentLeaveSignal { get; set; }
        [Inject] public JoinTableSignal JoinTableSignal { get; set; }
        [Inject] public TournamentJoinSignal TournamentJoinSignal { get; set; }
        [Inject] public TournamentModel TournamentModel { get; set; }
        [Inject] public TournamentStartSignal TournamentStartSignal { get; set; }
        /// <summary>
        /// The view is handed this mediator in OnRegister and calls back into its public methods;
        /// every signal handler here routes its visible effect through this instance.
        /// </summary>
        [Inject] public TournamentSceneView View { get; set; }
        [Inject] public TournamentCancelRequestSignal TournamentCancelRequestSignal { get; set; }
        [Inject] public TournamentInfoSignal TournamentInfoSignal { get; set; }
        [Inject] public TournamentCancelSignal TournamentCancelSignal { get; set; }
        [Inject] public UserInfoChangeSignal UserInfoChangeSignal { get; set; }
        [Inject] public IPeakLogger PeakLogger { get; set; }
        [Inject] public TournamentErrorSignal TournamentErrorSignal { get; set; }
        [Inject] public IPopupManager PopupManager { get; set; }
        [Inject] public TournamentChanceToContinueRequestSignal TournamentChanceToContinueRequestSignal { get; set; }
        [Inject] public TournamentPlayNowCancelRequestSignal TournamentPlayNowCancelRequestSignal { get; set; }
        [Inject] public TournamentPlayNowCancelSignal TournamentPlayNowCancelSignal { get; set; }
        [Inject] public TournamentJoinRequestSignal TournamentJoinRequestSignal { get; set; }
        [Inject] public StartReconnectSignal StartReconnectSignal { get; set; }
        /// <summary>
        /// Shown when a reconnect starts and hidden on reconnect failure, on a successful reconnect
        /// that stays in the tournament, and on chance-to-continue.
        /// </summary>
        [Inject] public LoadingWidgetController LoadingWidgetController { get; set; }
        [Inject] public LoginSuccessSignal LoginSuccessSignal { get; set; }
        [Inject] public LoginFailedSignal LoginFailedSignal { get; set; }
        [Inject] public INotificationManager NotificationManager { get; set; }
        [Inject] public TournamentTimeExpiredSignal TournamentTimeExpiredSignal { get; set; }
        [Inject] public TournamentWillNotContinueSignal TournamentWillNotContinueSignal { get; set; }
        [Inject] public TournamentChanceToContinueSignal TournamentChanceToContinueSignal { get; set; }
        [Inject] public TournamentActivateBuyLivesOnGoingSignal TournamentActivateBuyLivesOnGoingSignal { get; set; }
        [Inject] public TournamentProfilePressedSignal TournamentProfilePressedSignal { get; set; }
        [Inject] public TournamentPlayNowSignal TournamentPlayNowSignal { get; set; }
        [Inject] public PurchaseFailedSignal PurchaseFailedSignal { get; set; }
        [Inject] public TournamentBuyLivesWaitForAnimationSignal TournamentBuyLivesWaitForAnimationSignal { get; set; }
        [Inject] public TournamentBuyLivesPopupLifetimeSignal TournamentBuyLivesPopupLifetimeSignal { get; set; }
        [Inject] public TournamentFriendRequestSignal TournamentFriendRequestSignal { get; set; }
        [Inject] public TournamentShowMask TournamentShowMask { get; set; }
        [Inject] public TournamentHideMask TournamentHideMask { get; set; }
        [Inject] public IAudioManager AudioManager { get; set; }
        [Inject] public ChestOpenSignal ChestOpenSignal { get; set; }
        [Inject] public TournamentAnalytics TournamentAnalytics { get; set; }
        [Inject] public PurchaseAnalytics PurchaseAnalytics { get; set; }

        /// <summary>
        /// StrangeIoC calls this once injection has finished, so View.Init and the listener wiring
        /// can use every injected member.
        /// </summary>
        public override void OnRegister()
        {
            View.Init(this);
            TournamentLeaveSignal.AddListener(OnTournamentLeave);
            JoinTableSignal.AddListener(OnJoinTable);
            // TournamentJoinSignal gets two listeners, here and below: each dispatch updates the
            // view through OnTournamentJoin and also opens the tournament scene through
            // OnJoinTournament.
            TournamentJoinSignal.AddListener(OnTournamentJoin);
            TournamentStartSignal.AddListener(OnTournamentStart);
            TournamentInfoSignal.AddListener(OnTournamentInfo);
            TournamentCancelSignal.AddListener(OnTournamentCancel);
            UserInfoChangeSignal.AddListener(OnUserInfoChange);
            TournamentErrorSignal.AddListener(OnTournamentError);
            TournamentPlayNowCancelSignal.AddListener(OnTournamentPlayNowCancel);
            TournamentJoinSignal.AddListener(OnJoinTournament);
            StartReconnectSignal.AddListener(OnReconnect);
            LoginSuccessSignal.AddListener(OnReconnectSuccess);
            LoginFailedSignal.AddListener(OnReconnectFailed);
            TournamentTimeExpiredSignal.AddListener(OnTimeExpired);
            TournamentWillNotContinueSignal.AddListener(OnTournamentWillNotContinue);
            TournamentChanceToContinueSignal.AddListener(OnTournamentChanceToContinue);
            TournamentProfilePressedSignal.AddListener(OnTournamentProfilePressed);
            TournamentPlayNowSignal.AddListener(OnTournamentPlayNow);
            PurchaseFailedSignal.AddListener(OnPurchaseFailed);
            TournamentBuyLivesWaitForAnimationSignal.AddListener(OnBuyLivesWaitForAnimation);
            TournamentBuyLivesPopupLifetimeSignal.AddListener(OnBuyLivesPopupLifetime);
            TournamentShowMask.AddListener(OnTournamentShowMask);
            TournamentHideMask.AddListener(OnTournamentHideMask);
            ChestOpenSignal.AddListener(OnChestOpen);
        }

        /// <summary>
        /// Unity calls this when the mediator's GameObject is destroyed. Each listener added in
        /// OnRegister is removed here so the long-lived signals stop calling into a destroyed view;
        /// a listener added there without a matching removal would keep firing after the scene
        /// unloads.
        /// </summary>
        private void OnDestroy()
        {
            JoinTableSignal.RemoveListener(OnJoinTable);
            TournamentLeaveSignal.RemoveListener(OnTournamentLeave);
            TournamentJoinSignal.RemoveListener(OnTournamentJoin);
            TournamentStartSignal.RemoveListener(OnTournamentStart);
            TournamentInfoSignal.RemoveListener(OnTournamentInfo);
            TournamentCancelSignal.RemoveListener(OnTournamentCancel);
            UserInfoChangeSignal.RemoveListener(OnUserInfoChange);
            TournamentErrorSignal.RemoveListener(OnTournamentError);
            TournamentPlayNowCancelSignal.RemoveListener(OnTournamentPlayNowCancel);
            TournamentJoinSignal.RemoveListener(OnJoinTournament);
            StartReconnectSignal.RemoveListener(OnReconnect);
            LoginSuccessSignal.RemoveListener(OnReconnectSuccess);
            LoginFailedSignal.RemoveListener(OnReconnectFailed);
            TournamentTimeExpiredSignal.RemoveListener(OnTimeExpired);
            TournamentWillNotContinueSignal.RemoveListener(OnTournamentWillNotContinue);
            TournamentChanceToContinueSignal.RemoveListener(OnTournamentChanceToContinue);
            TournamentProfilePressedSignal.RemoveListener(OnTournamentProfilePressed);
            TournamentPlayNowSignal.RemoveListener(OnTournamentPlayNow);
            PurchaseFailedSignal.RemoveListener(OnPurchaseFailed);
            TournamentBuyLivesWaitForAnimationSignal.RemoveListener(OnBuyLivesWaitForAnimation);
            TournamentBuyLivesPopupLifetimeSignal.RemoveListener(OnBuyLivesPopupLifetime);
            TournamentShowMask.RemoveListener(OnTournamentShowMask);
            TournamentHideMask.RemoveListener(OnTournamentHideMask);
            ChestOpenSignal.RemoveListener(OnChestOpen);
        }

        private void OnChestOpen(ChestOpenResponse response)
        {
            View.OnChestOpen(response);
        }

        /// <summary>
        /// Ends the waiting state for a chance-to-continue request: the loading widget is hidden
        /// and both the static and dynamic canvases accept input again.
        /// </summary>
        private void OnTournamentChanceToContinue()
        {
            LoadingWidgetController.HideLoadingWidget();
            View.EnableStaticCanvasInteraction();
            View.EnableDynamicCanvasInteraction();
        }

        /// <summary>
        /// Runs when the player is out, including after the end-of-tournament popup's OK. The lose
        /// event is sent first, then the step reached is stored as the previous session's win
        /// count. Example: CurrentStep 4 gives PreviousSessionWinCount 4 before the view reacts.
        /// </summary>
        private void OnTournamentWillNotContinue()
        {
            TournamentAnalytics.SendLoseEvent();
            TournamentModel.PreviousSessionWinCount = TournamentModel.CurrentStep;
            View.OnTournamentWillNotContinue();
        }

        /// <summary>
        /// Public so the view can report a win; the lose event is sent from
        /// OnTournamentWillNotContinue instead.
        /// </summary>
        public void SendTournamentWinEvent()
        {
            TournamentAnalytics.SendWinEvent();
        }

        /// <summary>
        /// Blocks the scene behind the loading widget while the login is retried. The widget stays
        /// up until a failure or an in-tournament success hides it.
        /// </summary>
        private void OnReconnect(LoginType loginType)
        {
            LoadingWidgetController.ShowLoadingWidget(10f, 0f);
            View.OnReconnect();
        }

        private void OnReconnectFailed(LoginType type, Error error)
        {
            LoadingWidgetController.HideLoadingWidget();
            View.OnReconnectFailed();
        }

        private void OnTournamentShowMask()
        {
            View.OnTournamentShowMask();
        }
        
        private void OnTournamentHideMask()
        {
            View.OnTournamentHideMask();
        }

        /// <summary>
        /// After a reconnect, a server that no longer reports the player in a tournament sends them
        /// to the lobby. The early return skips hiding the loading widget and
        /// View.OnReconnectSuccess, because the scene is being left.
        /// </summary>
        private void OnReconnectSuccess(LoginType type, LoginResponse response)
        {
            if (!response.isInTournament)
            {
                TournamentSceneManager.ChangeSceneToLobby("Your connection with Lucky Vegas has been lost.");
                return;
            }
            
            LoadingWidgetController.HideLoadingWidget();
            View.OnReconnectSuccess();
        }

        private void OnTournamentPlayNowCancel()
        {
            View.OnCancelSearch();
        }

        /// <summary>
        /// The error code is logged as a warning first. Codes 1-3, 4 and 9, and 14 each pick a
        /// lobby message, request the scene change and then dispatch a leave request. Any other
        /// code stays in the scene and is handed to the view. Example: code 9 gets the
        /// event-finished message and a leave request; code 5 only reaches View.OnTournamentError.
        /// </summary>
        private void OnTournamentError(int errorCode)
        {
            PeakLogger.W("Tournament Error: " + errorCode);
            switch (errorCode)
            {
                case 1:
                case 2:
                case 3:
                    TournamentSceneManager.ChangeSceneToLobby("Lucky Vegas is currently unavailable.");
                    SendLeaveRequest();
                    break;
                case 4:
                case 9:
                    TournamentSceneManager.ChangeSceneToLobby(
                        "Lucky Vegas event has finished. Good luck next time!");
                    SendLeaveRequest();
                    break;
                case 14:
                    TournamentSceneManager.ChangeSceneToLobby(
                        "Lucky Vegas is only available to players above level 7.");
                    SendLeaveRequest();
                    break;
                default:
                    View.OnTournamentError(errorCode);
                    break;
            }
        }

        private void OnTournamentProfilePressed()
        {
            View.OnTournamentProfilePressed();
        }

        private void OnTournamentCancel()
        {
            View.OnTournamentCancel();
        }

        /// <summary>
        /// The view is updated before the analytics event for the start button is sent.
        /// </summary>
        private void OnTournamentPlayNow()
        {
            View.OnTournamentPlayNow();
            TournamentAnalytics.SendGameStartButtonEvent();
        }

        private void OnTournamentInfo(TournamentInfoResponse response)
        {
            View.OnTournamentInfo(response);
        }

        private void OnTournamentStart(TournamentStartResponse response)
        {
            View.OnTournamentStart(response);
        }

        private void OnTournamentJoin()
        {
            View.OnTournamentJoin();
        }

        private void OnTournamentLeave()
        {
            View.OnTournamentLeave();
        }

        /// <summary>
        /// Measures how long the search took, using the time the view stored when play was pressed.
        /// Example: pressed at 120.5 s and joined at 128.0 s since startup gives 7.5 s sent to
        /// analytics. Time.realtimeSinceStartup ignores Time.timeScale, so pausing or slowing the
        /// game does not shorten the measurement.
        /// </summary>
        private void OnJoinTable()
        {
            View.OnJoinTable();
            var gameStartTime = Time.realtimeSinceStartup - View.playNowPressedTime;
            TournamentAnalytics.SendGameStartEvent(gameStartTime);
        }

        /// <summary>
        /// User info updates for any other uid are ignored, so another player's change cannot
        /// refresh this player's display.
        /// </summary>
        private void OnUserInfoChange(UserInfoChangeResponse response, bool shouldUpdate)
        {
            if (response.user.uid != UserModel.user.uid)
            {
                return;
            }
            
            // While a buy-lives process is pending, the update is taken as the result of that
            // purchase: the flow is resumed by signal, and the view is not refreshed directly.
            if (TournamentBuyLivesOnGoingCommand.OnGoingProcessToBuyHeartData != null)
            {
                TournamentActivateBuyLivesOnGoingSignal.Dispatch();
            }
            else
            {
                View.OnUserInfoChange();
            }
        }
        
        /// <summary>
        /// When the purchase started from the buy-lives flow fails, the buy-coins screen is closed
        /// and the same resume signal as a user info update is dispatched, so the flow continues
        /// either way. Without pending data the failure is only logged.
        /// </summary>
        private void OnPurchaseFailed(ErrorCode errorCode)
        {
            if (TournamentBuyLivesOnGoingCommand.OnGoingProcessToBuyHeartData != null)
            {
                BuyCoinsView.HideBuyCoinsView();
                TournamentActivateBuyLivesOnGoingSignal.Dispatch();
            }
            else
            {
                PeakLogger.E("OnPurchaseFailed::ProcessData is null, shouldn't have happened!");
            }
        }
        
        private void OnBuyLivesWaitForAnimation()
        {
            View.OnBuyLivesWaitForAnimation();
        }
        
        private void OnBuyLivesPopupLifetime(bool popupIsShown)
        {
            View.OnBuyLivesPopupLifetime(popupIsShown);
        }

        /// <summary>
        /// Opens the tournament scene with a coin transition each time TournamentJoinSignal fires,
        /// alongside OnTournamentJoin's view update.
        /// </summary>
        private void OnJoinTournament()
        {
            AnimatedSceneTransition.OpenScene(SceneMeta.Type.TOURNAMENT, null, TransitionType.Coins, null);
        }

        private void OnTimeExpired()
        {
        }

        /// <summary>
        /// The public Send methods are called by the view; each dispatches a request signal whose
        /// handling happens elsewhere, and any result comes back through the listeners above.
        /// </summary>
        public void SendPlayRequest()
        {
            TournamentPlayRequestSignal.Dispatch();
        }

        public void SendLeaveRequest()
        {
            TournamentLeaveRequestSignal.Dispatch();
        }

        public void SendFriendsRequest()
        {
            TournamentFriendRequestSignal.Dispatch();
        }

        /// <summary>
        /// Logs at error level on every call, then dispatches the cancel request anyway.
        /// </summary>
        public void SendCancelRequest()
        {
            PeakLogger.E("Tournament cancel request is debug only.");
            TournamentCancelRequestSignal.Dispatch();
        }

        /// <summary>
        /// Dispatches the start request signal, not TournamentJoinRequestSignal, which is sent by
        /// SendJoinTournamentRequest; a join-click analytics event follows.
        /// </summary>
        public void SendJoinRequest()
        {
            TournamentStartRequestSignal.Dispatch();
            TournamentAnalytics.SendJoinClickEvent();
        }
        
        /// <summary>
        /// Same dispatch as SendLeaveRequest, so the back button leaves the tournament the same
        /// way.
        /// </summary>
        public void OnBackButtonPressed()
        {
            TournamentLeaveRequestSignal.Dispatch();
        }

        /// <summary>
        /// The buy-coins screen opens first, then the user's purchase model is replaced with fixed
        /// source, category and reason strings, overwriting any earlier value.
        /// </summary>
        public void ShowBuyCoins(bool didOpenForBuyGem)
        {
            BuyCoinsView.PresentBuyCoinsView("TournamentPlayButton", didOpenForBuyGem);
            UserModel.purchaseModel = new PurchaseModel("tournament_lobby", "tournament", "not_enough");
        }

        /// <summary>
        /// The elapsed search time comes from the caller and goes straight into the cancel
        /// analytics event.
        /// </summary>
        public void SendCancelSearchRequest(float timeSinceSearchStarted)
        {
            TournamentPlayNowCancelRequestSignal.Dispatch();
            TournamentAnalytics.SendGameStartCancelButtonEvent(timeSinceSearchStarted);
        }

        public void SendChanceToContinueRequest()
        {
            TournamentChanceToContinueRequestSignal.Dispatch();
        }

        /// <summary>
        /// shouldReset is passed through unchanged as the signal's payload.
        /// </summary>
        public void SendJoinTournamentRequest(bool shouldReset)
        {
            TournamentJoinRequestSignal.Dispatch(shouldReset);
        }

        /// <summary>
        /// The entry is affordable when the user's balance in the tournament's starting currency is
        /// at least StartingAmount. An equal balance counts as enough, and so does a StartingAmount
        /// of zero. Any currency other than Chip or Gem returns false.
        /// </summary>
        public bool HasEnoughToStart()
        {
            // Example: a StartingAmount of 500 chips gives true with 500 chips and false with 499.
            // The gem branch compares the same way against the gem balance.
            if (TournamentModel.StartingCurrency == Currency.Chip)
            {
                return TournamentModel.StartingAmount <= UserModel.user.chips;
            }

            if (TournamentModel.StartingCurrency == Currency.Gem)
            {
                return TournamentModel.StartingAmount <= UserModel.user.gems;
            }

            return false;
        }

        /// <summary>
        /// The opponent-left flag is read into the popup and then cleared, so a later win does not
        /// reuse it. The popup is anchored to the view's profile object and is not modal, so the
        /// scene behind it still accepts input.
        /// </summary>
        public void ShowWinPopup()
        {
            var popup = PopupManager.GetWinTournamentPopup(GameModel.IsOpponentLeft, 5.6f);
            GameModel.IsOpponentLeft = false;
            popup.Target = View.Profile.gameObject;
            popup.IsModal = false;
            popup.Present();
        }
        
        /// <summary>
        /// Uses the default timeout and the default notification id for any caller-supplied text.
        /// </summary>
        public void ShowDefaultNotification(string message)
        {
            NotificationManager.ShowNotification(message, Notification.defaultTimeout, Notification.NotificationId.Default);
        }
        
        /// <summary>
        /// Built with the SamTip id and a fixed message about reaching level 7, the same threshold
        /// as the lobby message for error code 14.
        /// </summary>
        public void ShowLowLevelNotification()
        {
            var notification = new Notification
            {
                id = Notification.NotificationId.SamTip,
                message = "Keep playing to reach LEVEL 7 to have exciting challenges & Amazing Rewards."
            };
            NotificationManager.ShowNotification(notification);
        }
        
        /// <summary>
        /// Uses the Sorry id; the message includes a line break so it shows on two lines.
        /// </summary>
        public void ShowOpponentNotFoundNotification()
        {
            var notification = new Notification
            {
                id = Notification.NotificationId.Sorry,
                message = "We haven't found any equal rival for your spectacular Gin Rummy skill. \n Please try again later."
            };
            NotificationManager.ShowNotification(notification);
        }

        /// <summary>
        /// The popup has a single OK button, and its default action does the cleanup.
        /// </summary>
        public void ShowTournamentEndPopup()
        {
            var popup = PopupManager.GetInfoPopup();

            popup.headerText.text = "Tournament Ended";
            popup.infoText.text = "You lost 3 lives & you're eliminated.\nYou can start over it anytime.\nGood luck";
            popup.SetButtonText("Ok");
            // The pending buy-lives data is cleared before the signal is dispatched. After that,
            // later user info changes refresh the view and purchase failures are only logged,
            // instead of resuming the buy-lives flow. The dispatched signal reaches
            // OnTournamentWillNotContinue in this mediator.
            popup.defaultAction = () =>
            {
                TournamentBuyLivesOnGoingCommand.OnGoingProcessToBuyHeartData = null;
                TournamentWillNotContinueSignal.Dispatch();
            };

            popup.Present();
        }
    }
}
