/*
 * Sends a Facebook or guest login request over the socket and waits on LoginResponseSignal. A
 * successful reply loads user, lobby, tournament and chest state. If a mandatory user agreement is
 * pending, the command pauses its timer and waits for the agreement exchange before announcing
 * success; otherwise it announces success at once. Announcing success updates the login state and
 * dispatches the post-login signals that IntroScreenMediator listens to, while every failure
 * resets the state to NOT_LOGGED_IN and ends the command through CleanupOnError.
 */
using net.fendenor.ginrummy.director;
using net.fendenor.ginrummy.signals;
using net.fendenor.ginrummy.tournament;
using net.fendenor.ginrummy.util;
using net.fendenor.gaminglib.logger;
using net.fendenor.gaminglib.network;
using System;
using UnityEngine;
using Wellezo.GinRummyPlus.Analytics;

namespace net.fendenor.ginrummy
{
    public class SocketLoginCommand : RetainedSocketCommand
    {
        [Inject] public INetworkService networkService { get; set; }
        [Inject] public LoginType loginType { get; set; }
        [Inject] public AppModel appModel { get; set; }
        [Inject] public UserModel userModel { get; set; }
        [Inject] public GameModel gameModel { get; set; }
        [Inject] public TournamentModel TournamentModel { get; set; }
        [Inject] public LoginResponseSignal loginResponseSignal { get; set; }
        [Inject] public LoginSuccessSignal loginSuccessSignal { get; set; }
        [Inject] public LoginFailedSignal loginFailedSignal { get; set; }
        [Inject] public LobbyModel lobbyModel { get; set; }
        [Inject] public net.fendenor.gaminglib.facebook.IFacebookService facebookService { get; set; }
        [Inject] public StartBillingLibrarySignal startBillingLibrarySignal { get; set; }
        [Inject] public ShowVideoAdForBannedUserSignal showVideoAdForBannedUserSignal { get; set; }
        [Inject] public AndroidThirdPartyAccount AndroidThirdPartyAccount { get; set; }
        [Inject] public VendorIdHelper VendorIdHelper { get; set; }
        [Inject] public StartPostLoginSignal StartPostLoginSignal { get; set; }
        [Inject] public IPopupManager popupManager { get; set; }
        [Inject] public UserAgreementResponseSignal userAgreementResponseSignal { get; set; }
        [Inject] public UserAgreementRequestSignal userAgreementRequestSignal { get; set; }
        [Inject] public LoginFailedBecauseOfBanSignal LoginFailedBecauseOfBanSignal { get; set; }
        [Inject] public ChestModel ChestModel { get; set; }
        [Inject] public UserProfileRequestSignal userProfileRequestSignal { get; set; }
        [Inject] public IZTrackManager ZTrackManager { get; set; }
        [Inject] public ZTrackHelper ZTrackHelper { get; set; }
        [Inject] public IPeakLogger PeakLogger { get; set; }
        [Inject] public FirstUserAnalytics firstUserAnalytics { get; set; }

        /// <summary>
        /// Kept only while the user agreement is pending, so OnUserAgreementResponse can finish
        /// with the original reply.
        /// </summary>
        private LoginResponse loginResponse;

        public override void Execute()
        {
            base.Execute();
            // Only FACEBOOK and GUEST are handled; any other login type sends nothing.
            if (loginType == LoginType.FACEBOOK)
            {
                ExecuteFacebookLogin();
            }
            else if (loginType == LoginType.GUEST)
            {
                ExecuteGuestLogin();
            }
        }

        private void ExecuteFacebookLogin()
        {
            // The listener is attached before sending so the reply cannot arrive unheard.
            loginResponseSignal.AddListener(OnLoginEstablished);
            FacebookLoginRequest facebookLoginRequest = new FacebookLoginRequest {
                secret = appModel.hash,
                uid = userModel.httpLoginUserId,
                accessToken = facebookService.AccessTokenString,
                payload = appModel.payload
                };
            networkService.Send(facebookLoginRequest);
        }

        private void ExecuteGuestLogin()
        {
            loginResponseSignal.AddListener(OnLoginEstablished);
            GuestLoginRequest request = new GuestLoginRequest {
                secret = appModel.hash,
                uid = userModel.httpLoginUserId,
                payload = appModel.payload
            };
            request.guestToken = request.GetGuestToken();
            networkService.Send(request);
        }

        protected virtual void OnLoginEstablished(LoginResponse response)
        {
            // Detached first so that only one reply is handled per command.
            loginResponseSignal.RemoveListener(OnLoginEstablished);
            if (response.isSuccess())
            {
                userModel.LoadUser(response.user);
                userModel.friendsData = response.friendsData;
                userModel.userAgreement = response.legal;
                userModel.latestAnimatedWinStreak = response.user.winLoseCount;

                // Adds 0 to 59 seconds of random delay: a timeForNextEvent of 300 puts the next
                // quest event 300 to 359 seconds after receiveTime. A value of 0 or less leaves
                // the start time untouched.
                if (response.timeForNextEvent > 0)
                {
                    int randomRange = UnityEngine.Random.Range(0, 60);
                    response.timeForNextEvent += randomRange;
                    gameModel.nextQuestEventStartTime = response.receiveTime.AddSeconds(response.timeForNextEvent);
                }

                lobbyModel.Rooms = response.rooms;
                TournamentModel.UpdateTournamentDetails(response.tournament);
                ChestModel.Load(response.userChests);

                // A mandatory agreement stops the timer and defers success until the user
                // responds. The tracking and analytics calls below run in both branches.
                if (response.legal != null && response.legal.IsMandatory)
                {
                    StopTimer();
                    loginResponse = response;
                    // Both listeners are attached before the popup appears, so neither the request
                    // nor the reply is missed.
                    userAgreementRequestSignal.AddListener(OnUserAgreementRequest);
                    userAgreementResponseSignal.AddListener(OnUserAgreementResponse);
                    var popup = popupManager.GetUserAgreementPopup();
                    popup.Priority = PopupPriorty.ShowImmediately;
                    popup.SetPopup(response.legal);
                    popup.Present();
                }
                else
                {
                    DispatchPostLoginSignals(response);
                    CleanupOnSuccess();
                }
                ZTrackManager.OnUserAuthenticated();
                firstUserAnalytics.SendSocketLogin();
            }
            else
            {
                appModel.loginStatus = LoginState.NOT_LOGGED_IN;
                // A banned user gets the ban signals, with code 704, instead of the generic
                // failure signal.
                if (response.IsUserBanned)
                {
                    LoginFailedBecauseOfBanSignal.Dispatch(response.GetUserBan());
                    showVideoAdForBannedUserSignal.Dispatch(loginType, 704, response.GetUserBan());
                }
                else
                {
                    loginFailedSignal.Dispatch(loginType, new Error(response.error_code, "Response error"));
                }
                // Calls the base cleanup directly, skipping this class's override, which would
                // dispatch a second failure with code 700.
                base.CleanupOnError("Response error");
            }
        }

        private void DispatchPostLoginSignals(LoginResponse response)
        {
            // The state is read before it is overwritten below. A first login starts post-login
            // work and billing, while a reconnect only refreshes online friends once friends data
            // exists.
            if (appModel.loginStatus == LoginState.LOGIN_INPROGRESS)
            {
                // Post-login is skipped while the Android third-party account or Game Center check
                // applies; billing still starts.
                if (!AndroidThirdPartyAccount.IsEligible() && !VendorIdHelper.ShouldStartGameCenterProcess())
                {
                    PeakLogger.I("[SocketLoginCommand] Dispatching post login signal.");
                    StartPostLoginSignal.Dispatch(loginType);
                }
                startBillingLibrarySignal.Dispatch();
            }
            else if (appModel.loginStatus == LoginState.RECONNECT_INPROGRESS && userModel.IsFriendsReceived)
            {
                networkService.Send(new GetOnlineFriendsRequest());
            }
            appModel.loginStatus = LoginState.LOGGED_IN;
            userModel.didRequestUserStatistics = true;
            userProfileRequestSignal.Dispatch(userModel.UserId);
            // Reaches IntroScreenMediator.OnLoginSuccess, which picks the next scene.
            loginSuccessSignal.Dispatch(loginType, response);
            ZTrackHelper.SendLoginSuccessEvent(userModel.user.IsGuest);
        }

        private void OnUserAgreementRequest(UserAgreementRequest userAgreementRequest)
        {
            userAgreementRequestSignal.RemoveListener(OnUserAgreementRequest);
            // When the agreement request goes out, the command's timer restarts with 10.0f for the
            // answer.
            StartTimer(10.0f);
        }

        private void OnUserAgreementResponse(GinRummyResponse response)
        {
            userAgreementResponseSignal.RemoveListener(OnUserAgreementResponse);
            if (response.isSuccess())
            {
                // Once the agreement is accepted, clears the terms and privacy updated flags on
                // the stored agreement.
                if (userModel.userAgreement != null)
                {
                    userModel.userAgreement.tosUpdated = false;
                    userModel.userAgreement.ppUpdated = false;
                }
                // Uses the reply stored in OnLoginEstablished, since this callback only carries
                // the agreement response.
                DispatchPostLoginSignals(loginResponse);
                CleanupOnSuccess();
            }
            else
            {
                appModel.loginStatus = LoginState.NOT_LOGGED_IN;
                loginFailedSignal.Dispatch(loginType, new Error(response.error_code, "User Agreement response error"));
                // Also calls the base cleanup, so only the agreement failure is reported, not a
                // 700 error.
                base.CleanupOnError("User Agreement response error");
            }
        }

        /// <summary>
        /// The generic failure path: resets the state, detaches every listener this command may
        /// have added and reports code 700, which IntroScreenMediator shows as the default error
        /// popup.
        /// </summary>
        public override void CleanupOnError(string message = "Connection error.")
        {
            appModel.loginStatus = LoginState.NOT_LOGGED_IN;
            base.CleanupOnError(message);
            loginResponseSignal.RemoveListener(OnLoginEstablished);
            userAgreementResponseSignal.RemoveListener(OnUserAgreementResponse);
            userAgreementRequestSignal.RemoveListener(OnUserAgreementRequest);
            loginFailedSignal.Dispatch(loginType, new Error(700, message));
        }
    }
}
