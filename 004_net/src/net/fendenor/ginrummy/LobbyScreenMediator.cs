/*
 * Drives the lobby screen of the gin rummy game by turning app-wide signals into calls on the
 * injected LobbyScreenView and by answering the view's calls after OnRegister hands the view this
 * mediator. Activate subscribes handlers to signals and Deactivate removes them. On entering the
 * lobby, CheckForLobbyPopups runs a fixed series of popup checks, and GetPostPopupAction then
 * picks one follow-up action by priority. The checks read the user, lobby, game, chest and
 * video-ad models, and several clear one-shot flags so their popup shows once. Challenge
 * invitations are drained from lobby model queues behind a two-second cooldown. Tutorial
 * completion is cached from PlayerPrefs in Awake and written back by the Set...Played methods.
 */
using System;
using UnityEngine;
using Wellezo.Dravalin.Services.Track;
using net.fendenor.ginrummy.campaign;
using net.fendenor.ginrummy.director;
using net.fendenor.ginrummy.leaderboard;
using net.fendenor.ginrummy.signals;
using net.fendenor.ginrummy.util;
using net.fendenor.ginrummy.wheeloffortune;
using Wellezo.GinRummyPlus;

namespace net.fendenor.ginrummy
{
    /// <summary>
    /// Lobby mediator. Its public methods are the entry points the view calls, and its private
    /// handlers react to signals while the mediator is active.
    /// </summary>
    public class LobbyScreenMediator : strange.extensions.mediation.impl.Mediator
    {
        /// <summary>
        /// Each [Inject] property is filled by the dependency injector, not by this class, so none
        /// of them are set in a constructor.
        /// </summary>
        [Inject]
        public gaminglib.logger.IPeakLogger PeakLogger { get; set; }

        [Inject]
        public LobbyScreenView view { get; set; }

        [Inject]
        public LobbyModel lobbyModel { get; set; }

        [Inject]
        public AppModel appModel { get; set; }

        [Inject]
        public UserModel userModel { get; set; }

        [Inject]
        public GameModel gameModel { get; set; }

        [Inject]
        public ChestModel ChestModel { get; set; }

        [Inject]
        public IPopupManager popupManager { get; set; }

        [Inject]
        public gaminglib.network.INetworkService networkService { get; set; }

        [Inject]
        public net.fendenor.ginrummy.signals.OpenTutorialSignal openTutorialSignal { get; set; }

        [Inject]
        public LoadingWidgetController loadingWidgetController { get; set; }

        [Inject]
        public StartFacebookLoginSignal facebookLoginSignal { get; set; }

        [Inject]
        public FacebookHelper facebookHelper { get; set; }

        [Inject]
        public PictureUtil pictureUtil { get; set; }

        [Inject]
        public ILeaderboardService leaderboardService { get; set; }

        [Inject]
        public INotificationManager notificationManager { get; set; }

        [Inject]
        public ProcessDeepLinkDataSignal processDeepLinkDataSignal { get; set; }

        [Inject]
        public ExclusiveOfferManager exclusiveOfferManager { get; set; }

        [Inject]
        public GetFriendsRequestSignal getFriendsRequestSignal { get; set; }

        [Inject]
        public WebViewPopups webViewPopups { get; set; }

        [Inject]
        public VideoAdModel videoAdModel { get; set; }

        [Inject]
        public ShowGameStartPopupSignal showGameStartPopupSignal { get; set; }

        [Inject]
        public UserAgreementResponseSignal userAgreementResponseSignal { get; set; }

        [Inject]
        public JoinTableSignal JoinTableSignal { get; set; }

        [Inject]
        public SendJoinFriendRequestSignal SendJoinFriendRequestSignal { get; set; }

        [Inject]
        public FriendStatusChangeSignal FriendStatusChangeSignal { get; set; }

        [Inject]
        public FriendListUpdatedSignal FriendListUpdatedSignal { get; set; }

        [Inject]
        public InboxCountSignal InboxCountSignal { get; set; }

        [Inject]
        public ExclusiveOfferCountChangedSignal ExclusiveOfferCountChangedSignal { get; set; }

        [Inject]
        public UserInfoChangeSignal UserInfoChangeSignal { get; set; }

        [Inject]
        public ShowCampaignNotificationSignal ShowCampaignNotificationSignal { get; set; }

        [Inject]
        public JoinFriendTableErrorSignal JoinFriendTableErrorSignal { get; set; }

        [Inject]
        public EditorTestSignal EditorTestSignal { get; set; }

        [Inject]
        public QuestEventSignal QuestEventSignal { get; set; }

        [Inject]
        public LoginSuccessSignal LoginSuccessSignal { get; set; }

        [Inject]
        public FacebookInvitableFriendsReceivedSignal FacebookInvitableFriendsReceivedSignal { get; set; }

        [Inject]
        public FriendsReceivedSignal FriendsReceivedSignal { get; set; }

        [Inject]
        public DailyBonusSignal DailyBonusSignal { get; set; }

        [Inject]
        public ShowPushNotificationListSignal ShowPushNotificationListSignal { get; set; }

        [Inject]
        public QuestEventRequestSignal questEventRequestSignal { get; set; }

        [Inject]
        public TournamentJoinRequestSignal TournamentJoinRequestSignal { get; set; }

        [Inject]
        public TournamentJoinSignal TournamentJoinSignal { get; set; }

        [Inject]
        public TournamentErrorSignal TournamentErrorSignal { get; set; }

        [Inject]
        public net.fendenor.ginrummy.tournament.TournamentModel TournamentModel { get; set; }

        [Inject]
        public RewardedAdManager rewardedAdManager { get; set; }

        [Inject]
        public CampaignPopupDismissedSignal campaignPopupDismissedSignal { get; set; }

        [Inject]
        public CampaignCheckFailedSignal campaignCheckFailedSignal { get; set; }

        [Inject]
        public RewardedAdChipsClaimed rewardedAdChipsClaimed { get; set; }

        [Inject]
        public LobbyPlayNowRequestSignal lobbyPlayNowRequestSignal { get; set; }

        [Inject]
        public ChestOpenSignal ChestOpenSignal { get; set; }

        [Inject]
        public Wellezo.GinRummyPlus.Analytics.ZTrackHelper zTrackHelper { get; set; }

        [Inject]
        public IZTrackManager zTrackManager { get; set; }

        [Inject]
        public Wellezo.GinRummyPlus.Analytics.QuestEventAnalytics questEventAnalytics { get; set; }

        [Inject]
        public gaminglib.image.IImageRepository imageRepository { get; set; }

        [Inject]
        public ExclusiveOfferAddedSignal exclusiveOfferAddedSignal { get; set; }

        /// <summary>
        /// Value written to PlayerPrefs to mark a tutorial or list as already shown. The play-now
        /// flag and the push-notification list are read by comparing against it.
        /// </summary>
        private const int keySaved = 1;
        /// <summary>
        /// Minimum number of friends before the push-notification list is offered.
        /// ShouldAutoShowPushNotificationList also uses it as the minimum user level.
        /// </summary>
        private const int minimumFriendCount = 5;
        /// <summary>
        /// Prepended to each log line in GetPostPopupAction, so the chosen branch can be found in
        /// the logs.
        /// </summary>
        private const string PostPopupActionPrefix = "GetPostPopupAction::";

        /// <summary>
        /// Last public challenge popup shown. It is kept so later checks can see whether it is
        /// still active and enabled.
        /// </summary>
        private ChallengePopup challengePopup;
        /// <summary>
        /// Last private-table challenge popup shown. Both challenge controllers test it so two
        /// challenge popups are not stacked.
        /// </summary>
        private PrivateTableChallengePopup privateTableChallengePopup;
        /// <summary>
        /// Set when either challenge popup's button is pressed. Until two seconds have passed no
        /// new challenge popup is shown. It starts as the default DateTime, so the first check is
        /// never blocked by it.
        /// </summary>
        private DateTime challengePopupCloseTime;

        /// <summary>
        /// Cached tutorial-completion flags, loaded once in Awake and updated together with
        /// PlayerPrefs by the matching Set...Played method.
        /// </summary>
        private bool playNowTutorialPlayed;
        private bool wheelOfFortuneTutorialPlayed;
        private bool tournamentTutorialPlayed;

        /// <summary>
        /// Subscribes every handler this mediator uses and then brings friends, the wild card, the
        /// online-friend count and the profile in line with the current user. Each listener added
        /// here is removed in Deactivate, so the two must be edited together.
        /// </summary>
        public void Activate()
        {
            JoinTableSignal.AddListener(OnJoinTable);

            // request signals
            SendJoinFriendRequestSignal.AddListener(SendJoinFriendRequest);

            // response signals
            FriendStatusChangeSignal.AddListener(FriendStatusChanged);
            FriendListUpdatedSignal.AddListener(FriendListUpdated);

            InboxCountSignal.AddListener(RefreshInboxItemCount);
            ExclusiveOfferCountChangedSignal.AddListener(OnExclusiveOfferCountChanged);
            UserInfoChangeSignal.AddListener(OnUserInfoChanged);
            ShowCampaignNotificationSignal.AddListener(ShowCampaignNotification);
            JoinFriendTableErrorSignal.AddListener(OnJoinFriendTableError);
            EditorTestSignal.AddListener(OnEditorSignal);
            QuestEventSignal.AddListener(OnQuestEvent);

            LoginSuccessSignal.AddListener(OnLoginSuccess);
            FacebookInvitableFriendsReceivedSignal.AddListener(OnFacebookInvitableFriendsReceived);
            FriendsReceivedSignal.AddListener(OnFriendsReceived);

            DailyBonusSignal.AddListener(OnDailyBonus);
            ShowPushNotificationListSignal.AddListener(OnShowPushNotificationList);

            userAgreementResponseSignal.AddListener(OnUserAgreementResponse);
            campaignPopupDismissedSignal.AddListener(OnCampaignPopupDismiss);
            campaignCheckFailedSignal.AddListener(OnCampaignCheckFail);
            rewardedAdChipsClaimed.AddListener(OnRewardedAdChipsClaimed);

            TournamentJoinSignal.AddListener(OnJoinTournament);
            TournamentErrorSignal.AddListener(OnTournamentError);

            ChestOpenSignal.AddListener(OnChestOpen);

            // Refreshes the lobby panels now, since the signals subscribed above only fire on
            // later changes.
            IntializePlayWithFriends();
            InitializeWildCard(userModel.user.IsGuest);
            view.SetOnlineFriendsCount(userModel.GetNumberOfOnlineFriends());
            view.profile.UpdateProfile();
            view.profile.UpdateProfilePicture();
        }

        /// <summary>
        /// Removes exactly the listeners Activate added. A listener left behind would keep calling
        /// into this mediator and its view after the lobby is gone.
        /// </summary>
        public void Deactivate()
        {
            JoinTableSignal.RemoveListener(OnJoinTable);

            // request signals
            SendJoinFriendRequestSignal.RemoveListener(SendJoinFriendRequest);

            // response signals
            FriendStatusChangeSignal.RemoveListener(FriendStatusChanged);
            FriendListUpdatedSignal.RemoveListener(FriendListUpdated);

            InboxCountSignal.RemoveListener(RefreshInboxItemCount);
            ExclusiveOfferCountChangedSignal.RemoveListener(OnExclusiveOfferCountChanged);
            UserInfoChangeSignal.RemoveListener(OnUserInfoChanged);
            ShowCampaignNotificationSignal.RemoveListener(ShowCampaignNotification);
            JoinFriendTableErrorSignal.RemoveListener(OnJoinFriendTableError);
            EditorTestSignal.RemoveListener(OnEditorSignal);
            QuestEventSignal.RemoveListener(OnQuestEvent);

            LoginSuccessSignal.RemoveListener(OnLoginSuccess);
            FacebookInvitableFriendsReceivedSignal.RemoveListener(OnFacebookInvitableFriendsReceived);
            FriendsReceivedSignal.RemoveListener(OnFriendsReceived);

            DailyBonusSignal.RemoveListener(OnDailyBonus);
            ShowPushNotificationListSignal.RemoveListener(OnShowPushNotificationList);

            userAgreementResponseSignal.RemoveListener(OnUserAgreementResponse);
            campaignPopupDismissedSignal.RemoveListener(OnCampaignPopupDismiss);
            campaignCheckFailedSignal.RemoveListener(OnCampaignCheckFail);
            rewardedAdChipsClaimed.RemoveListener(OnRewardedAdChipsClaimed);

            ChestOpenSignal.RemoveListener(OnChestOpen);
            TournamentJoinSignal.RemoveListener(OnJoinTournament);
            TournamentErrorSignal.RemoveListener(OnTournamentError);
        }

        private void OnChestOpen(ChestOpenResponse response)
        {
            view.OpenChest(response);
        }

        /// <summary>
        /// Hands this mediator to the view, which calls back into the public methods below.
        /// </summary>
        public override void OnRegister()
        {
            view.Init(this);
        }

        /// <summary>
        /// Reads tutorial completion once. Play-now counts as played only when its stored value
        /// equals keySaved, while the wheel and tournament tutorials count as played if their key
        /// exists with any value.
        /// </summary>
        private void Awake()
        {
            playNowTutorialPlayed = PlayerPrefs.GetInt("PlayNowTutorialKey", 0) == keySaved;
            wheelOfFortuneTutorialPlayed = PlayerPrefs.HasKey("WheelOfFortuneTutorialKey");
            tournamentTutorialPlayed = PlayerPrefs.HasKey("TournamentTutorialKey");
        }

        public Room GetCurrentRoom()
        {
            return GetRoomById(lobbyModel.RoomId);
        }

        /// <summary>
        /// Room ids are 1-based indexes into lobbyModel.Rooms: id 3 returns Rooms[2]. Zero or a
        /// negative id returns null. An id above the room count has no bounds check here.
        /// </summary>
        public Room GetRoomById(int roomId)
        {
            if (roomId > 0)
            {
                return lobbyModel.Rooms[roomId - 1];
            }
            return null;
        }

        public void OnJoinTable()
        {
            // Chooses the private or public game screen from the table info of the join that just
            // happened.
            GameScreenView.SetGameScreen(gameModel.TableInfo.isPrivate);
        }

        /// <summary>
        /// Hides the friends panel and records the friend id and the "join_friend" join type on the
        /// game model before sending, so response handling can tell how the table was joined.
        /// </summary>
        public void SendJoinFriendRequest(long friendUid)
        {
            view.friendsPanel.Hide();
            JoinFriendTableRequest request = JoinFriendTableRequest.CreateJoinFriendTableRequest(friendUid.ToString());
            gameModel.lastJoinedFriendId = friendUid;
            gameModel.tableJoinType = "join_friend";
            networkService.Send(request);
        }

        public void FriendStatusChanged(FriendStatusChangeResponse response)
        {
            view.OnFriendStatusChanged(response);
        }

        public void FriendListUpdated(FriendsPanelController.FriendStatusChange statusChange, string friendUserId)
        {
            view.UpdateFriendsTab(statusChange, friendUserId);
        }

        /// <summary>
        /// Adds exclusive and unlock offer counts to the incoming message count before showing the
        /// badge: 2 messages, 1 offer and 1 unlock offer show 4.
        /// </summary>
        public void RefreshInboxItemCount(int count)
        {
            count += exclusiveOfferManager.OfferCount + exclusiveOfferManager.UnlockOfferCount;
            view.footer.inbox.SetCount(count);
        }

        private void OnUserAgreementResponse(GinRummyResponse response)
        {
            view.SetHelpButtonIndicator();
        }

        private void OnShowPushNotificationList(bool fromLobby)
        {
            view.ShowPushNotificationListView(fromLobby);
        }

        public void OnExclusiveOfferCountChanged()
        {
            // Computes the same badge sum as RefreshInboxItemCount, but takes the message count
            // from userModel.unreadMessages because this signal carries no count.
            view.footer.inbox.SetCount(userModel.unreadMessages + exclusiveOfferManager.OfferCount + exclusiveOfferManager.UnlockOfferCount);
        }

        /// <summary>
        /// Only changes to the logged-in user's own info trigger a room refresh, because room
        /// availability depends on that user's level and chips.
        /// </summary>
        public void OnUserInfoChanged(UserInfoChangeResponse response, bool shouldNotInstantUpdate)
        {
            if (response.user.uid == userModel.user.uid)
            {
                RefreshRoomInfo();
            }
        }

        /// <summary>
        /// The integer status is cast straight to the enum. Only SUCCESS goes to the success view;
        /// any other value, including one outside the enum, goes to the fail view.
        /// </summary>
        public void ShowCampaignNotification(int status, long chips)
        {
            var resultType = (CampaignNotificationView.ResultType)status;
            switch (resultType)
            {
                case CampaignNotificationView.ResultType.SUCCESS:
                    view.ShowCampaignSuccessNotificationView(resultType, chips);
                    break;
                default:
                    view.ShowCampaignFailNotificationView(resultType, chips);
                    break;
            }
        }

        /// <summary>
        /// An insufficient-chips error opens the buy-coins view. A null response or any other error
        /// shows the challenge-missed notice.
        /// </summary>
        public void OnJoinFriendTableError(JoinFriendTableResponse response)
        {
            if (response != null && response.InsufficientChipsError)
            {
                billing.BuyCoinsView.PresentBuyCoinsView("NotEnoughChipsAutoOpenJoinFriend");
            }
            else
            {
                view.ShowChallengeMissedNotificationView();
            }
        }

        /// <summary>
        /// A quest event update can change wheel progress and which rooms hold quests, so the
        /// wheel, lobby views and room tiles are all refreshed.
        /// </summary>
        private void OnQuestEvent()
        {
            EnableWheel();
            view.CheckLobbyViews();
            RefreshRoomInfo();
        }

        private void OnDailyBonus()
        {
            view.CheckLobbyViews();
        }

        public void ShowGameStartPopup()
        {
            showGameStartPopupSignal.Dispatch();
        }

        // Refresh lobby with new room info
        public void RefreshRoomInfo()
        {
            // For each carousel room, decides the flag passed to Initialize. It is false for
            // HIGHROLLERS and otherwise needs level strictly above minLevelForMultiplier, chips
            // strictly above maxBet times maxEntryMultiplier, and no active quest in that room.
            // With maxBet 1000 and multiplier 3, 3001 chips pass and 3000 do not.
            foreach (LobbyRoom lr in view.carousel.rooms)
            {
                Room room = lobbyModel[lr.type];
                bool isMinLevelsOk = lr.type != RoomType.HIGHROLLERS;
                isMinLevelsOk = isMinLevelsOk && userModel.user.level > room.minLevelForMultiplier;
                isMinLevelsOk = isMinLevelsOk && userModel.user.chips > room.maxBet * room.maxEntryMultiplier;
                isMinLevelsOk = isMinLevelsOk &&
                                !(gameModel.questEventResponse != null && gameModel.questEventResponse.ContainsQuestWithRoomId(room.roomId));

                lr.Initialize(room, isMinLevelsOk);
            }
        }

        /// <summary>
        /// Acts only when the lobby was reached straight from the intro scene. It measures seconds
        /// since appModel.loginStartTime, rounded to two decimals, so 3.456 becomes 3.46.
        /// </summary>
        public void SendLoginTimeEvent()
        {
            if (GinCamera.GetPreviousScene() != director.SceneMeta.Type.INTRO)
            {
                return;
            }
            double totalSeconds = Math.Round((DateTime.Now - appModel.loginStartTime).TotalSeconds, 2);
        }

        /// <summary>
        /// Returns false without showing anything unless bonus data with a pending bonus and
        /// video-ad data are present. The total bonus is stored before ConsumeBonus runs, so it
        /// keeps the value the popup was built from.
        /// </summary>
        public bool CheckDailyBonus()
        {
            if (appModel.dailyBonusData == null || !appModel.dailyBonusData.HasBonus() || videoAdModel == null || videoAdModel.data == null)
            {
                return false;
            }
            DailyBonusPopup popup = popupManager.GetDailyBonusPopup();
            popup.SetPopup(appModel.dailyBonusData, videoAdModel.data.daily_bonus, userModel.user.GetFirstName());
            popup.Present();
            appModel.lastConsumedTotalDailyBonus = appModel.dailyBonusData.data.total_bonus;
            appModel.dailyBonusData.ConsumeBonus();
            return true;
        }

        /// <summary>
        /// Shows the server-provided web popup at most once per response: shownOnLobby is set
        /// before loading, so a second call sees it and returns false. The loading widget shown
        /// here is hidden by the callback passed as the fourth argument, and the display condition
        /// always returns true.
        /// </summary>
        public bool CheckCustomWebPopup()
        {
            var response = lobbyModel.customWebPopupResponse;
            if (response == null || response.shownOnLobby || response.data == null || !response.data.show_in_lobby || string.IsNullOrEmpty(response.data.popup_url))
            {
                return false;
            }
            loadingWidgetController.ShowLoadingWidget(10f, 0f);
            response.shownOnLobby = true;
            lobbyModel.customWebPopup = webViewPopups.CreateNewWebViewPopup();
            lobbyModel.customWebPopup.LoadAndConditionalDisplayUrl(response.data.popup_url, () => true, WebPopupDismissAction, () => loadingWidgetController.HideLoadingWidget(), false);
            return true;
        }

        /// <summary>
        /// Handles the URL the web popup closes with. "?openBuyCoins" is checked first, so a URL
        /// holding both markers only opens buy coins. In every case the popup reference is cleared
        /// so a new one can be created.
        /// </summary>
        private void WebPopupDismissAction(string actionUrl)
        {
            if (actionUrl.Contains("?openBuyCoins"))
            {
                billing.BuyCoinsView.PresentBuyCoinsView("BuyCoinsButtonCampaignPopup");
                userModel.purchaseModel = new PurchaseModel("lobby", "webview", "offer");
            }
            else if (actionUrl.Contains("?closePopupAndPutItInbox"))
            {
                AddOfferToInbox();
            }
            lobbyModel.customWebPopup = null;
        }

        /// <summary>
        /// Builds an inbox offer from the custom web popup response and dispatches it. It returns
        /// early if the response, its data, the inbox block or the popup URL is missing.
        /// </summary>
        private void AddOfferToInbox()
        {
            var response = lobbyModel.customWebPopupResponse;
            if (response == null || response.data == null || response.data.inbox == null || string.IsNullOrEmpty(response.data.popup_url))
            {
                return;
            }
            var inbox = response.data.inbox;
            var offer = new ExclusiveOfferData {
                expirationDate = inbox.countdown > 0 ? response.receiveTime.AddSeconds(inbox.countdown) : new DateTime(),
                header = inbox.header,
                description = inbox.description,
                buyButtonText = inbox.button,
                campaignType = Campaign.Type.custom_webview
            };

            // Images are requested without waiting. The success callbacks write into the captured
            // offer, and the offer is dispatched straight after these requests are made.
            if (!string.IsNullOrEmpty(inbox.icon_url))
            {
                var iconRequest = new gaminglib.image.ImageRequest.Builder(inbox.icon_url)
                    .OnSuccess(texture => offer.icon = texture)
                    .Build();
                imageRepository.RequestImage(iconRequest);
            }

            if (!string.IsNullOrEmpty(inbox.button_image_url))
            {
                var buttonImageRequest = new gaminglib.image.ImageRequest.Builder(inbox.button_image_url)
                    .OnSuccess(texture => offer.buyButtonSprite = Sprite.Create(texture,
                        new Rect(0.0f, 0.0f, texture.width, texture.height), Vector2.zero))
                    .Build();
                imageRepository.RequestImage(buttonImageRequest);
            }

            exclusiveOfferAddedSignal.Dispatch(offer);
        }

        /// <summary>
        /// Shows the win-streak recovery popup only when the user has a recovery chance, the
        /// recovery response is present and no such popup is already active, so repeated lobby
        /// checks do not stack copies.
        /// </summary>
        public bool CheckWinStreakRecoverPopup()
        {
            if (!userModel.HasWinStreakRecoverChance)
            {
                return false;
            }

            var winStreakShowRecoverResponse = userModel.winStreakShowRecoverResponse;
            if (winStreakShowRecoverResponse == null)
            {
                return false;
            }

            var popupActive = popupManager.GetActivePopup<WinStreakRecoverPopup>() != null;
            if (popupActive)
            {
                return false;
            }

            var recoverPopup = popupManager.GetWinStreakRecoverPopup();
            var data = new WinStreakRecoverPopup.PopupData
            {
                gemPrice = winStreakShowRecoverResponse.gemsToContinue,
                winCount = winStreakShowRecoverResponse.winsCount
            };
            recoverPopup.SetData(data);
            recoverPopup.Present();
            return true;
        }

        /// <summary>
        /// One-shot: welcomeDisplayed is set before showing, and pending challenge requests are
        /// cleared at the same time.
        /// </summary>
        public bool CheckWelcomePopup()
        {
            if (userModel != null && userModel.isUserNewAmongAllPlatforms && !userModel.welcomeDisplayed)
            {
                userModel.welcomeDisplayed = true;
                lobbyModel.ClearChallenges();
                view.ShowWelcomePopup();
                return true;
            }
            return false;
        }

        /// <summary>
        /// Needs a win streak of at least 2, level 5 or higher, arrival from a game or meld scene,
        /// no earlier rating and an expired waiting time. DisplayRatePopup stores the display date
        /// that the waiting time is measured from.
        /// </summary>
        public bool CheckRatePopup()
        {
            var previousScene = GinCamera.GetPreviousScene();
            var isInGame = previousScene.IsGame() || previousScene.IsMeld();
            if (userModel.winningStreak >= 2 && userModel.user.level >= 5 && isInGame && RatePopupUtil.UserDidNotRate && RatePopupUtil.WaitingTimeExpired)
            {
                DisplayRatePopup();
                return true;
            }
            return false;
        }

        /// <summary>
        /// Shows the warning only to users on a losing streak of 2 or more with at most 10 games
        /// played: 10 games still qualify and 11 do not.
        /// </summary>
        public bool CheckTutorialWarningPopup()
        {
            if (!TutorialWarningPopup.ShouldShowInLobby() || userModel.losingStreak < 2 || userModel.user.gameCount > 10)
            {
                return false;
            }
            view.ShowTutorialWarningPopup();
            return true;
        }

        /// <summary>
        /// The completed level is reset after the popup is requested, so each level-up is shown
        /// once.
        /// </summary>
        public bool CheckLevelUpPopup()
        {
            if (userModel.HasCompletedLevel())
            {
                view.ShowLevelUpPopup();
                userModel.ResetCompletedLevel();
                return true;
            }
            return false;
        }

        /// <summary>
        /// Stores the current winLoseCount as the latest animated streak and clears the flag, so
        /// the same streak is not animated again.
        /// </summary>
        public bool CheckWinStreakPopup()
        {
            if (userModel.ShouldAnimateWinStreak)
            {
                view.ShowWinStreakPopup();
                userModel.latestAnimatedWinStreak = userModel.user.winLoseCount;
                userModel.ShouldAnimateWinStreak = false;
                return true;
            }
            return false;
        }

        /// <summary>
        /// The full-inventory warning needs chests to be visible to the user, chest data loaded, no
        /// pending chest tutorial, a full inventory, no play-now tutorial in progress and the
        /// popup's own ShouldShow check.
        /// </summary>
        public bool ShouldWarnAboutFullInventory()
        {
            return userModel.CanSeeChests &&
                   ChestModel.UserChests != null &&
                   !ChestModel.ShouldShowTutorial &&
                   ChestModel.IsInventoryFull() &&
                   !lobbyModel.IsPlayNowTutorialActive &&
                   ChestsFullWarningPopup.ShouldShow();
        }

        /// <summary>
        /// True when at least one unclaimed chest exists. The sorted list is only counted here.
        /// </summary>
        public bool CheckUnclaimedChests()
        {
            var chests = ChestModel.GetUnclaimedChestsSorted();
            return chests.Count != 0;
        }

        /// <summary>
        /// The scene parameter carries the kick reason. An empty or missing value means the user
        /// was not kicked, and the value is passed to the view when present.
        /// </summary>
        public bool CheckTournamentKickPopup()
        {
            string param = GinCamera.GetParameter<string>("KickedFromTournament");
            if (string.IsNullOrEmpty(param))
            {
                return false;
            }
            view.ShowTournamentKickPopup(param);
            return true;
        }

        public bool CheckAutoKickPopup()
        {
            bool param = GinCamera.GetParameter<bool>("AUTO_KICK");
            if (param)
            {
                view.ShowLeaveTableAutoKickPopup();
                return true;
            }
            return false;
        }

        /// <summary>
        /// The play-with-friends trial animation needs the private-table tile visible, the
        /// animation never played, the user at the private-table minimum level, an active trial and
        /// the play-now tutorial already done.
        /// </summary>
        public bool CheckPrivateTrialAnimation()
        {
            return view.carousel.playWithFriends.gameObject.activeSelf &&
                    view.pwfAnimationController.AnimationNeverPlayed &&
                    userModel.user.level >= userModel.features.private_table.rules.minimum_level &&
                    userModel.features.private_table.trial.active &&
                    IsPlayNowTutorialPlayed();
        }

        /// <summary>
        /// Uses |= rather than ||, so every check runs even after an earlier one has shown a popup.
        /// Several checks consume state when they run (new-version flag, welcome flag, level-up,
        /// bonus), so their order matters. Returns true if any check showed something.
        /// </summary>
        public bool CheckForLobbyPopups()
        {
            var popupIsShown = false;
            popupIsShown |= CheckWelcomePopup();
            popupIsShown |= CheckDailyBonus();
            popupIsShown |= CheckCustomWebPopup();
            popupIsShown |= CheckNewVersionPopup();
            popupIsShown |= CheckWinStreakRecoverPopup();
            popupIsShown |= CheckWinStreakPopup();
            popupIsShown |= CheckForDailyWinAd();
            popupIsShown |= CheckTournamentKickPopup();
            popupIsShown |= CheckAutoKickPopup();
            popupIsShown |= CheckLevelUpPopup();
            popupIsShown |= CheckRatePopup();
            popupIsShown |= CheckTutorialWarningPopup();
            return popupIsShown;
        }

        /// <summary>
        /// Clears appModel.newVersion before presenting, so the update prompt appears once per flag
        /// set.
        /// </summary>
        private bool CheckNewVersionPopup()
        {
            var newVersion = appModel.newVersion;
            appModel.newVersion = false;
            if (newVersion)
            {
                PresentNewVersionPopup();
            }
            return newVersion;
        }

        /// <summary>
        /// Picks exactly one follow-up action by priority and returns it for the caller to run
        /// later; the first matching branch wins. Some branches change state while choosing, such
        /// as the losing-streak notice flag, the quest reward flag and the purchase model, before
        /// the action ever runs.
        /// </summary>
        public Action GetPostPopupAction()
        {
            Action action;
            if (GinCamera.GetParameter<bool>("NO_CHIPS"))
            {
                PeakLogger.I(PostPopupActionPrefix + "NotEnoughChips");
                action = delegate { view.ShowNotEnoughChipsNotification(); };
            }
            else if (!IsPlayNowTutorialPlayed())
            {
                PeakLogger.I(PostPopupActionPrefix + "PlayNow Tutorial");
                action = delegate { view.ShowPlayNowTutorial(); };
            }
            else if (ShouldShowTournamentTutorial())
            {
                PeakLogger.I(PostPopupActionPrefix + "TournamentTutorial");
                action = delegate { view.ShowTournamentTutorial(); };
            }
            else if (ShouldShowWheelOfFortuneTutorial())
            {
                PeakLogger.I(PostPopupActionPrefix + "WheelOfFortuneTutorial");
                action = delegate { view.ShowWheelOfFortuneTutorial(); };
            }
            else if (ShouldShowChestTutorial())
            {
                PeakLogger.I(PostPopupActionPrefix + "ChestTutorial");
                action = delegate { view.ShowChestTutorial(); };
            }
            else if (CheckUnclaimedChests())
            {
                PeakLogger.I(PostPopupActionPrefix + "UnclaimedChests");
                action = delegate { view.ShowUnclaimedChests(); };
            }
            else if (CheckPrivateTrialAnimation())
            {
                PeakLogger.I(PostPopupActionPrefix + "PrivateTrial");
                action = delegate { view.pwfAnimationController.PlayWithFriendsAnimation(); };
            }
            else if (ShouldAutoShowPushNotificationList())
            {
                PeakLogger.I(PostPopupActionPrefix + "PushNotificationList");
                action = AutoShowPushNotificationListView;
            }
            else if (CheckPrivateTableAdvertisingDueToLossWithKnock())
            {
                PeakLogger.I(PostPopupActionPrefix + "CheckPrivateTableAdvertisingDueToLossWithKnock(");
                userModel.didShowLosingStreakNotification = true;
                action = view.pwfAnimationController.PlayKnockAnimation;
            }
            else if (gameModel.questEventRewardIsPrivateTable)
            {
                PeakLogger.I(PostPopupActionPrefix + "QuestPrivateTable");
                gameModel.questEventRewardIsPrivateTable = false;
                action = view.pwfAnimationController.PlayQuestEventRewardAnimation;
            }
            else if (userModel.user.chips < lobbyModel.minBet && GinCamera.GetPreviousScene() != director.SceneMeta.Type.BUY_COINS)
            {
                PeakLogger.I(PostPopupActionPrefix + "PresentBuyCoins");
                action = delegate { billing.BuyCoinsView.PresentBuyCoinsView("NotEnoughChipsAutoOpenAfterLogin"); };
                userModel.purchaseModel = new PurchaseModel("lobby", string.Empty, "not_enough");
            }
            else
            {
                PeakLogger.I(PostPopupActionPrefix + "OpenWheel");
                action = OpenWheel;
            }
            return action;
        }

        /// <summary>
        /// Both campaign outcomes lead to the rewarded-ad offer only for close_buy_coins campaigns.
        /// Other campaign types are ignored.
        /// </summary>
        private void OnCampaignPopupDismiss(Campaign.Type campaignType)
        {
            if (campaignType == Campaign.Type.close_buy_coins)
            {
                ShowInsufficientChipsRewardedAdPopup();
            }
        }

        private void OnCampaignCheckFail(Campaign.Type campaignType)
        {
            if (campaignType == Campaign.Type.close_buy_coins)
            {
                ShowInsufficientChipsRewardedAdPopup();
            }
        }

        /// <summary>
        /// Reacts only to chips claimed from the lobby lost-chips ad. It tags the join type and
        /// starts play-now in the first carousel room, so the carousel must hold at least one room.
        /// </summary>
        private void OnRewardedAdChipsClaimed(string place)
        {
            if (!place.Equals("REWARDED_AD_LOBBY_AFTER_LOST_CHIPS"))
            {
                return;
            }
            gameModel.tableJoinType = "after_ad_watch"; //to use while joining rom in mediator
            LobbyRoom lobbyRoom = view.carousel.rooms[0];
            OnPlayNowPressed(lobbyRoom);
        }

        /// <summary>
        /// Setting didPressPlayNow also stops both challenge controllers from showing invitations
        /// while the play-now request is in flight.
        /// </summary>
        public void OnPlayNowPressed(LobbyRoom lr)
        {
            lobbyModel.didPressPlayNow = true;
            lobbyPlayNowRequestSignal.Dispatch((int)lr.Model.roomId);
        }

        /// <summary>
        /// Offers a free game through a rewarded video when the user's chips have dropped below the
        /// configured threshold. Every guard must pass: ads enabled, config present, chips strictly
        /// under the threshold (499 passes a 500 threshold, 500 does not), watch count under the
        /// limit, show enabled and the lobby as top scene.
        /// </summary>
        private void ShowInsufficientChipsRewardedAdPopup()
        {
            if (!RewardedAdManager.IsAdEnabled)
            {
                return;
            }

            if (videoAdModel == null ||
                videoAdModel.data == null ||
                videoAdModel.data.lobby_after_lost_chips == null ||
                videoAdModel.data.lobby_after_lost_chips.threshold <= userModel.user.chips ||
                videoAdModel.data.lobby_after_lost_chips.watch_count >= videoAdModel.data.lobby_after_lost_chips.max_watch_limit ||
                !videoAdModel.data.lobby_after_lost_chips.show)
            {
                return;
            }

            if (!GinCamera.GetTopScene().IsLobby())
            {
                return;
            }

            var trigger = "insufficient_chips";
            var adReward = videoAdModel.data.lobby_after_lost_chips.bonus;

            // Declining counts as a watch, so repeated refusals use up the daily limit the same
            // way as views.
            var cancelButtonAction = new Action(() =>
            {
                videoAdModel.data.lobby_after_lost_chips.watch_count++;
            });

            var watchButtonAction = new Action(() =>
            {
                // A fresh id per click ties the click, loaded and not-loaded analytics events of
                // one attempt together.
                var id = Guid.NewGuid().ToString();
                zTrackHelper.SendAdMonetizationEvent("click", trigger, (int)adReward, id);
                SendAdPerformanceEvent(trigger, "click", (int)adReward);

                // The watch count is increased only when an ad is actually loaded. A missing ad
                // shows a notice and leaves the count unchanged.
                if (rewardedAdManager.IsLoaded(trigger))
                {
                    zTrackHelper.SendAdMonetizationEvent("ad_loaded", trigger, (int)adReward, id);
                    videoAdModel.data.lobby_after_lost_chips.watch_count++;
                    var showRequest = new RewardedAdManager.ShowRequest
                    {
                        serviceEndPoint = "lobby_after_lost_chips",
                        placement = trigger,
                        showNotification = true,
                        reward = adReward,
                        adId = id,
                        adType = "rewarded"
                    };
                    rewardedAdManager.ShowAd(showRequest);
                }
                else
                {
                    zTrackHelper.SendAdMonetizationEvent("ad_not_loaded", trigger, (int)adReward, id);
                    notificationManager.ShowNotification("Sorry... There are no videos available at the moment.\nPlease try again later...", Notification.defaultTimeout, Notification.NotificationId.NoRewardedAd);
                }
            });

            RewardedAdPopup rewardedAdPopup = popupManager.GetRewardedAdPopup();
            rewardedAdPopup.SetTexts("BACK INTO ACTION NOW!", "Watch a short video to\nPlay one more GAME FOR FREE!");
            rewardedAdPopup.watchInfoMessage = "PLAY FREE";
            rewardedAdPopup.watchButtonAction = watchButtonAction;
            rewardedAdPopup.cancelButtonAction = cancelButtonAction;
            rewardedAdPopup.Present();

            // The "see" performance event is sent after the popup is presented, once per popup
            // shown.
            SendAdPerformanceEvent(trigger, "see", (int)adReward);
        }

        /// <summary>
        /// Suggests private tables to level 10+ users who mostly win by gin and keep losing by
        /// knock. The gin share uses integer division: 6 gins and 4 knocks give 600/10 = 60, which
        /// passes the 51 bar, while 1 and 1 give 50 and fail. Zero wins count as 0 rather than
        /// dividing by zero.
        /// </summary>
        private bool CheckPrivateTableAdvertisingDueToLossWithKnock()
        {
            uint wonGameCount = userModel.user.ginCount + userModel.user.CalculateKnockCount();
            uint numberOfGinPercentage = wonGameCount == 0 ? 0 : 100 * userModel.user.ginCount / wonGameCount;
            return view.carousel.playWithFriends.gameObject.activeSelf && userModel.user.level >= 10 &&
                numberOfGinPercentage >= 51 && userModel.losingStreakWithKnock >= 3 &&
                !userModel.didShowLosingStreakNotification;
        }

        /// <summary>
        /// With friends already loaded, the list is shown only for 5 or more friends. Otherwise
        /// friends are requested and a one-time listener re-checks the count and that the view is
        /// still active, since the reply may arrive after the lobby has been left.
        /// </summary>
        private void AutoShowPushNotificationListView()
        {
            if (userModel.IsFriendsReceived)
            {
                if (userModel.friends.Count >= minimumFriendCount)
                {
                    view.ShowPushNotificationListView(true);
                }
            }
            else
            {
                SendGetFriendsRequest();
                FriendsReceivedSignal.AddOnce(() =>
                {
                    if (userModel.IsFriendsReceived && userModel.friends.Count >=
                        minimumFriendCount && view != null && view.gameObject.activeInHierarchy)
                    {
                        view.ShowPushNotificationListView(true);
                    }
                });
            }
        }

        /// <summary>
        /// True when the list has not been marked shown in PlayerPrefs, the user is at least level
        /// 5 and has at least 5 friends. This method does not write the PlayerPrefs key.
        /// </summary>
        private bool ShouldAutoShowPushNotificationList()
        {
            var pushNotificationListShown = PlayerPrefs.GetInt("pushNotificationListShown", 0) ==
                keySaved;
            var result = !pushNotificationListShown && userModel.user.level >= minimumFriendCount &&
                !(userModel.friends.Count < minimumFriendCount);
            return result;
        }

        /// <summary>
        /// Shows the wheel tutorial as a side effect when it returns true. It needs the tutorial
        /// unplayed and the wheel button active both by its own flag and in the hierarchy.
        /// </summary>
        public bool ShouldShowWheelOfFortuneTutorial()
        {
            if (!IsWheelOfFortuneTutorialPlayed() && view.wheelOfFortuneLobbyButton.IsActive && view.wheelOfFortuneLobbyButton.gameObject.activeInHierarchy)
            {
                view.ShowWheelOfFortuneTutorial();
                return true;
            }
            return false;
        }

        /// <summary>
        /// Either the lobby model or the chest model can request the chest tutorial, but only for
        /// users allowed to see chests.
        /// </summary>
        private bool ShouldShowChestTutorial()
        {
            return (lobbyModel.IsChestTutorialActive || ChestModel.ShouldShowTutorial) && userModel.CanSeeChests;
        }

        /// <summary>
        /// Like the wheel check, this shows the tournament tutorial itself when the tutorial is
        /// unplayed and the tournament logo is active in the hierarchy.
        /// </summary>
        private bool ShouldShowTournamentTutorial()
        {
            if (!IsTournamentTutorialPlayed() && view.tournamentLogo.activeInHierarchy)
            {
                view.ShowTournamentTutorial();
                return true;
            }
            return false;
        }

        /// <summary>
        /// Shows an interstitial ad for the "consecutive_3_games" placement when the video-ad model
        /// asks for one and ads are enabled. Only a loaded ad marks the country ad as watched; a
        /// missing one just logs ad_not_loaded, so the model's request still stands.
        /// </summary>
        public void CheckForCountryBasedVideoAd()
        {
            if (videoAdModel != null && videoAdModel.shouldShowCountryAd && RewardedAdManager.IsAdEnabled)
            {
                var id = Guid.NewGuid().ToString();
                var trigger = "consecutive_3_games";
                zTrackHelper.SendAdInterstitialEvent("ad_trigger", trigger, id);
                SendAdPerformanceInterstitialEvent("ad_trigger");
                if (rewardedAdManager.IsLoaded(trigger))
                {
                    zTrackHelper.SendAdInterstitialEvent("ad_loaded", trigger, id);
                    SendAdPerformanceInterstitialEvent("ad_start");
                    var showRequest = new RewardedAdManager.ShowRequest
                    {
                        placement = trigger,
                        adId = id,
                        adType = "interstitial"
                    };
                    rewardedAdManager.ShowAd(showRequest);
                    videoAdModel.CountryBasedVideoAdWatched();
                }
                else
                {
                    zTrackHelper.SendAdInterstitialEvent("ad_not_loaded", trigger, id);
                }
            }
        }

        /// <summary>
        /// Performance events for this interstitial always use the fixed placement and an empty
        /// reward string.
        /// </summary>
        private void SendAdPerformanceInterstitialEvent(string state)
        {
            var taxonomy = new Taxonomy("interstitial", "consecutive_3_games",
                string.Empty, state, zTrackHelper.GetUserChipGemLevel());
            zTrackManager.SendAdPerformanceEvent(taxonomy, string.Empty);
        }

        /// <summary>
        /// Offers a share of the last bet as an ad reward after a win. It requires lobby_after_win
        /// to be configured and shown, ads enabled and a positive winning streak, and then
        /// DailyWinCounter.CheckDailyWin makes the final call.
        /// </summary>
        private bool CheckForDailyWinAd()
        {
            if (videoAdModel == null || videoAdModel.data == null ||
                videoAdModel.data.lobby_after_win == null || !videoAdModel.data.lobby_after_win.show)
            {
                return false;
            }

            if (!RewardedAdManager.IsAdEnabled)
            {
                return false;
            }

            if (gameModel.userModel.winningStreak <= 0)
            {
                return false;
            }

            var popupShown = DailyWinCounter.CheckDailyWin(videoAdModel.data.lobby_after_win);
            if (popupShown)
            {
                ShowDailyWinAdPopup();
            }

            return popupShown;
        }

        private void ShowDailyWinAdPopup()
        {
            // The reward is a percentage of the last bet: a 2000 bet at bonus_percent 25 gives
            // 2000 * 25 / 100 = 500.
            var lastBet = DailyWinCounter.GetLastBet();
            var adReward = lastBet * videoAdModel.data.lobby_after_win.bonus_percent / 100;
            var trigger = "consecutive_wins";

            // As in the lost-chips offer, declining and a loaded watch both increase the daily use
            // count, while a missing ad leaves it unchanged.
            var cancelButtonAction = new Action(() =>
            {
                DailyWinCounter.IncreaseUseCount();
            });

            var watchButtonAction = new Action(() =>
            {
                var id = Guid.NewGuid().ToString();
                zTrackHelper.SendAdMonetizationEvent("click", trigger, (int)adReward, id);
                SendAdPerformanceEvent(trigger, "click", (int)adReward);

                if (rewardedAdManager.IsLoaded(trigger))
                {
                    zTrackHelper.SendAdMonetizationEvent("ad_loaded", trigger, (int)adReward, id);
                    DailyWinCounter.IncreaseUseCount();
                    // The bonus is sent as a string in the custom data, alongside the numeric
                    // reward in the show request.
                    var customData = new RewardedAdManager.DailyWinData
                    {
                        chips_bonus = adReward.ToString()
                    };
                    var showRequest = new RewardedAdManager.ShowRequest
                    {
                        serviceEndPoint = "lobby_after_win",
                        placement = trigger,
                        showNotification = true,
                        customData = customData,
                        reward = adReward,
                        adId = id,
                        adType = "rewarded"
                    };
                    rewardedAdManager.ShowAd(showRequest);
                }
                else
                {
                    zTrackHelper.SendAdMonetizationEvent("ad_not_loaded", trigger, (int)adReward, id);
                    notificationManager.ShowNotification("Sorry... There are no videos available at the moment.\nPlease try again later...", Notification.defaultTimeout, Notification.NotificationId.NoRewardedAd);
                }
            });

            RewardedAdPopup rewardedAdPopup = popupManager.GetRewardedAdPopup();
            var message = string.Format("Would you like to add {0}% of your winning?", videoAdModel.data.lobby_after_win.bonus_percent);
            rewardedAdPopup.SetTexts("WANNA MORE COINS?", message);
            rewardedAdPopup.isGem = false;
            // The popup amount is recomputed with the same formula as adReward, so both stay equal
            // while the last bet does not change in between.
            rewardedAdPopup.bonusAmount = DailyWinCounter.GetLastBet() * videoAdModel.data.lobby_after_win.bonus_percent / 100;
            rewardedAdPopup.watchButtonAction = watchButtonAction;
            rewardedAdPopup.cancelButtonAction = cancelButtonAction;
            rewardedAdPopup.Present();

            SendAdPerformanceEvent(trigger, "see", (int)adReward);
        }

        /// <summary>
        /// Formats the reward as coins and sends a rewarded pop-up performance event tagged with
        /// the user's chip, gem and level snapshot.
        /// </summary>
        private void SendAdPerformanceEvent(string placement, string state, int reward)
        {
            var rewardStr = zTrackHelper.GetAdReward(reward, "coin");
            var taxonomy = new Taxonomy("rewarded", placement,
                "pop_up", state, zTrackHelper.GetUserChipGemLevel());
            zTrackManager.SendAdPerformanceEvent(taxonomy, rewardStr);
        }

        public void ProcessDeepLinkData()
        {
            processDeepLinkDataSignal.Dispatch();
        }

        public void DispatchTutorialSignal()
        {
            openTutorialSignal.Dispatch();
        }

        /// <summary>
        /// Opens the wheel scene with a curtain transition. After it loads, the scene's
        /// RootComponents are deactivated; FindObjectOfType returns the first one it finds.
        /// </summary>
        public void WheelButtonPressed()
        {
            Action onSceneLoaded = delegate
            {
                FindObjectOfType<RootComponents>().SetActiveRootComponents(false);
            };

            AnimatedSceneTransition.OpenScene(director.SceneMeta.Type.WHEEL_OF_FORTUNE, onSceneLoaded, TransitionType.Curtain, null);
        }

        /// <summary>
        /// Exactly one of the two footer buttons is visible: the tutorial button below level 7 and
        /// the wheel from level 7 on.
        /// </summary>
        public void SetWheelButton()
        {
            view.footer.tutorial.gameObject.SetActive(userModel.user.level < 7);
            view.footer.wheel.gameObject.SetActive(userModel.user.level >= 7);
            EnableWheel();
        }

        /// <summary>
        /// Does nothing when the wheel lobby button is inactive. Otherwise it updates progress and
        /// sends the eligible-player analytics event, once per call.
        /// </summary>
        public void EnableWheel()
        {
            if (!view.wheelOfFortuneLobbyButton.gameObject.activeSelf)
            {
                return;
            }
            view.wheelOfFortuneLobbyButton.UpdateEventProgress();
            questEventAnalytics.SendEligiblePlayerEvent();
        }

        /// <summary>
        /// Needs a successful quest event response and an active wheel button. A spin is offered
        /// when spinning is allowed and no spin has been made. Otherwise an expiry notice is shown
        /// once per user, and only if quests were completed, no free spin was earned and the wheel
        /// tutorial was not shown this session.
        /// </summary>
        public void OpenWheel()
        {
            QuestEventResponse questEventResponse = gameModel.questEventResponse;
            if (questEventResponse == null || !questEventResponse.isSuccess() || !view.wheelOfFortuneLobbyButton.IsActive ||
                !view.wheelOfFortuneLobbyButton.gameObject.activeInHierarchy)
            {
                return;
            }

            var displayWheelPopup = questEventResponse.CanSpin && !questEventResponse.WOFEvent.isSpinMade;
            var displayExpiredPopup = questEventResponse.IsExpired && !questEventResponse.FreeSpinEarned && questEventResponse.CompleteQuestCount > 0 &&
                                       !lobbyModel.didShowWheelOfFortuneTutorial &&
                                       !PlayerPrefs.HasKey(GinRummyConstants.GetWheelOfFortuneExpireDisplayKey(userModel.UserId));

            if (displayWheelPopup)
            {
                // When the event's fk flag is set, a fresh quest event request is sent instead of
                // opening the wheel scene.
                if (questEventResponse.WOFEvent.fk)
                {
                    questEventRequestSignal.Dispatch();
                }
                else
                {
                    WheelButtonPressed();
                }
            }
            else if (displayExpiredPopup)
            {
                // The per-user key is written before opening, so the expiry notice never shows
                // twice for the same user on this device.
                PlayerPrefs.SetInt(GinRummyConstants.GetWheelOfFortuneExpireDisplayKey(userModel.UserId), keySaved);
                WheelButtonPressed();
            }
        }

        public void BuyCoinsButtonPressed()
        {
            billing.BuyCoinsView.PresentBuyCoinsView("BuyCoinsButtonLobby");
        }

        /// <summary>
        /// Private-table invitations take precedence. A public challenge is considered only when no
        /// private one was shown on this call.
        /// </summary>
        public void PresentChallengePopupIfNeeded()
        {
            var privateChallengePresented = ControlPrivateChallengePopup();
            if (!privateChallengePresented)
            {
                ControlPublicChallengePopup();
            }
        }

        /// <summary>
        /// Checks in order: play-now not pressed, no private popup already active, a queued
        /// request, and at least two seconds since the last challenge popup closed (1.5 seconds
        /// after a close is still blocked).
        /// </summary>
        private bool ControlPrivateChallengePopup()
        {
            if (lobbyModel.didPressPlayNow)
            {
                return false;
            }

            if (privateTableChallengePopup != null && privateTableChallengePopup.isActiveAndEnabled)
            {
                return false;
            }

            if (lobbyModel.PrivateChallengeRequests.Count == 0)
            {
                return false;
            }

            if ((DateTime.Now - challengePopupCloseTime).TotalSeconds < 2)
            {
                return false;
            }

            // The request is peeked first, so if challenges are disabled for this sender it stays
            // queued for a later check. It is dequeued only once it is going to be shown or
            // dropped.
            var inviteUserResponse = lobbyModel.PrivateChallengeRequests.Peek();
            // Whether the sender is a friend decides which setting applies: the friends-only
            // setting or the general challenge setting.
            var isFriend = userModel.friendsData.uids.Exists(uid => uid == inviteUserResponse.invitingUser.uid);
            var checkIfChallengeIsEnabled = isFriend ? lobbyModel.IsChallengeRequestsEnabledForFriends : lobbyModel.IsChallengeRequestsEnabled;
            if (!checkIfChallengeIsEnabled)
            {
                return false;
            }

            inviteUserResponse = lobbyModel.PrivateChallengeRequests.Dequeue();

            // A dequeued request that is null or stale is dropped, not re-queued, and no popup is
            // shown this time.
            if (inviteUserResponse == null || inviteUserResponse.IsStale())
            {
                // If the request is stale then skip
                return false;
            }

            ShowPrivateTableChallengePopup(inviteUserResponse);
            return true;
        }

        /// <summary>
        /// Unlike the private queue, a disabled public challenge setting empties the whole public
        /// queue. Either challenge popup being active blocks a new public one.
        /// </summary>
        private bool ControlPublicChallengePopup()
        {
            if (lobbyModel.didPressPlayNow)
            {
                return false;
            }

            if (!lobbyModel.IsChallengeRequestsEnabled)
            {
                lobbyModel.ChallengeRequests.Clear();
                return false;
            }

            if ((challengePopup != null && challengePopup.isActiveAndEnabled) || (privateTableChallengePopup != null && privateTableChallengePopup.isActiveAndEnabled))
            {
                return false;
            }

            if (lobbyModel.ChallengeRequests.Count == 0)
            {
                return false;
            }

            if ((DateTime.Now - challengePopupCloseTime).TotalSeconds < 2)
            {
                return false;
            }

            InviteUserResponse inviteUserResponse = lobbyModel.ChallengeRequests.Dequeue();

            if (inviteUserResponse == null || inviteUserResponse.IsStale())
            {
                // If the request is stale then skip
                return false;
            }

            ShowChallengePopup(inviteUserResponse);
            return true;
        }

        /// <summary>
        /// Both buttons record the close time, which starts the two-second cooldown. Accepting
        /// sends an accept-challenge request for the inviting user with the "join_invite" join type
        /// and shows a loading widget for up to 10 seconds.
        /// </summary>
        private void ShowChallengePopup(InviteUserResponse inviteUserResponse)
        {
            challengePopup = popupManager.GetChallengePopup();
            challengePopup.RightUser = inviteUserResponse.GetInvitingUser();
            challengePopup.LeftUser = userModel.user;
            challengePopup.CurrentTable = inviteUserResponse.table;
            challengePopup.greenButtonAction = delegate
            {
                challengePopupCloseTime = DateTime.Now;
                // The uid is read from challengePopup at click time, so it uses whatever popup the
                // field refers to when the button is pressed.
                JoinFriendTableRequest request = JoinFriendTableRequest.CreateAcceptChallengeRequest(challengePopup.RightUser.uid.ToString());
                gameModel.tableJoinType = "join_invite";
                networkService.Send(request);
                loadingWidgetController.ShowLoadingWidget(10f, 0.3f);
            };
            challengePopup.greyButtonAction = delegate
            {
                challengePopupCloseTime = DateTime.Now;
            };
            challengePopup.Present();
        }

        private void ShowPrivateTableChallengePopup(InviteUserResponse inviteUserResponse)
        {
            // Any active public challenge popup is dismissed first, so the private invitation
            // replaces it on screen.
            var popup = popupManager.GetActivePopup<ChallengePopup>();
            if (popup != null)
            {
                popup.Dismiss();
            }
            privateTableChallengePopup = popupManager.GetPrivateTableChallengePopup();

            Action greenButtonAction = delegate
            {
                challengePopupCloseTime = DateTime.Now;
                JoinFriendTableRequest request = JoinFriendTableRequest.CreateAcceptChallengeRequest(
                    inviteUserResponse.GetInvitingUser().uid.ToString());
                // The join type records whether the inviter is a friend, based on a lookup in the
                // user's friend list.
                bool isFriend = userModel.GetFriendWithUserId(inviteUserResponse.invitingUser.uid) != null;
                gameModel.tableJoinType = isFriend ? "join_invite_friend" : "join_invite_random";
                networkService.Send(request);
                loadingWidgetController.ShowLoadingWidget(10f, 0.3f);
            };
            Action greyButtonAction = delegate
            {
                challengePopupCloseTime = DateTime.Now;
            };

            privateTableChallengePopup.SetData(userModel.user, inviteUserResponse, pictureUtil, greenButtonAction, greyButtonAction);
            privateTableChallengePopup.Present();
        }

        /// <summary>
        /// The 90-second loading widget covers the Facebook login. OnLoginSuccess hides it when the
        /// login succeeds.
        /// </summary>
        public void ConnectNow()
        {
            loadingWidgetController.ShowLoadingWidget(90f, 0f);
            facebookLoginSignal.Dispatch(LoginType.FACEBOOK);
        }

        public void InviteFriends()
        {
            facebookHelper.SendInviteRequest();
        }

        /// <summary>
        /// Rebuilds everything that depends on who is logged in. didCheckLobbyViews is reset so the
        /// view runs its lobby checks again, and the daily bonus is checked right away.
        /// </summary>
        public void OnLoginSuccess(LoginType loginType, LoginResponse loginResponse)
        {
            IntializePlayWithFriends();
            InitializeWildCard(loginType == LoginType.GUEST);
            view.SetOnlineFriendsCount(userModel.GetNumberOfOnlineFriends());
            RefreshRoomInfo();
            view.profile.SetUserInfo(userModel.user);
            view.profile.UpdateProfilePicture();
            lobbyModel.didCheckLobbyViews = false;
            CheckDailyBonus();
            SetWheelButton();
            loadingWidgetController.HideLoadingWidget();
        }

        public void OnFriendsReceived()
        {
            view.OnFriendsReceived();
        }

        /// <summary>
        /// Rebuilds the wild card in non-guest mode once the invitable friends list has arrived.
        /// </summary>
        public void OnFacebookInvitableFriendsReceived()
        {
            InitializeWildCard(false);
        }

        public void SendGetFriendsRequest()
        {
            getFriendsRequestSignal.Dispatch();
        }

        /// <summary>
        /// The leaderboard arrives through a callback, which hands the response to the view.
        /// </summary>
        public void FetchLeaderboard()
        {
            leaderboardService.FetchLeaderboard((LeaderboardResponse response) => { view.LeaderboardDataReceived(response); });
        }

        public long GetRemainingSecondsForDailyLeaderboard()
        {
            return leaderboardService.GetRemainingSecondsForDailyLeaderboard();
        }

        /// <summary>
        /// Guests get the card with no friend pictures. Others get items from RandomPick(3) over
        /// invitable friends, keyed by picture URL, with pictures loaded through PictureUtil.
        /// </summary>
        private void InitializeWildCard(bool isGuest)
        {
            var items = userModel.invitableFriends.RandomPick(3, fu => fu.picture.data.url).ToArray();
            if (isGuest)
            {
                view.carousel.wildCard.Initialize();
            }
            else
            {
                view.carousel.wildCard.Initialize(items, pictureUtil.RequestUrlPicture);
            }
        }

        /// <summary>
        /// The play-with-friends tile is initialized only while it is active.
        /// </summary>
        private void IntializePlayWithFriends()
        {
            if (view.carousel.playWithFriends.gameObject.activeSelf)
            {
                view.carousel.playWithFriends.Initialize(userModel, pictureUtil.RequestUserIdProfilePicture);
            }
        }

        /// <summary>
        /// Moves the play-with-friends tile to the slot right after the default room and returns
        /// that slot. With [Beginners, Rookies, Sharks, PWF] and default Rookies at 1, Replace(3,
        /// 2) is called and 2 is returned. The last matching room wins, and a missing room counts
        /// as index 0.
        /// </summary>
        public int SetPlayWithFriendsOrder()
        {
            var currentRoomType = GetDefaultRoomType();

            var iterator = view.carousel.controller.GetEnumerator();
            var index = 0;
            var roomIndex = 0;
            var privateIndex = -1;
            while (iterator.MoveNext())
            {
                var item = iterator.Current;
                if (item is LobbyRoom && (((LobbyRoom)item).type == currentRoomType))
                {
                    roomIndex = index;
                }
                if (item is LobbyPlayWithFriends)
                {
                    privateIndex = index;
                }
                index++;
            }
            if (privateIndex != -1 && privateIndex != roomIndex + 1)
            {
                view.carousel.controller.Replace(privateIndex, roomIndex + 1);
            }
            return roomIndex + 1;
        }

        /// <summary>
        /// Picks the highest room whose minEntry the user's chips reach, checking thresholds in
        /// ascending order. Level 5 or below always gives BEGINNERS. If Rookies needed 1,000 and
        /// Sharks 10,000, a level-8 user with 4,000 chips would get ROOKIES.
        /// </summary>
        public RoomType GetDefaultRoomType()
        {
            RoomType roomType;
            if (userModel.user.chips < lobbyModel[RoomType.ROOKIES].minEntry || userModel.user.level <= 5)
            {
                roomType = RoomType.BEGINNERS;
            }
            else if (userModel.user.chips < lobbyModel[RoomType.SHARKS].minEntry)
            {
                roomType = RoomType.ROOKIES;
            }
            else if (userModel.user.chips < lobbyModel[RoomType.STARS].minEntry)
            {
                roomType = RoomType.SHARKS;
            }
            else if (userModel.user.chips < lobbyModel[RoomType.HIGHROLLERS].minEntry)
            {
                roomType = RoomType.STARS;
            }
            else
            {
                roomType = RoomType.HIGHROLLERS;
            }

            return roomType;
        }

        /// <summary>
        /// Returns the carousel index of the last item matching the default room type, or 0 if none
        /// matches.
        /// </summary>
        public int GetDefaultRoomIndex()
        {
            var defaultRoomType = GetDefaultRoomType();

            var iterator = view.carousel.controller.GetEnumerator();
            var index = 0;
            var roomIndex = 0;
            while (iterator.MoveNext())
            {
                if (iterator.Current is LobbyRoom && ((LobbyRoom)iterator.Current).type == defaultRoomType)
                {
                    roomIndex = index;
                }
                index++;
            }
            return roomIndex;
        }

        public bool IsPlayNowTutorialPlayed()
        {
            return playNowTutorialPlayed;
        }

        /// <summary>
        /// Each Set...Played method updates the cached flag and writes keySaved to PlayerPrefs, so
        /// the state survives a restart and Awake reads it next time.
        /// </summary>
        public void SetPlayNowTutorialPlayed()
        {
            playNowTutorialPlayed = true;
            PlayerPrefs.SetInt("PlayNowTutorialKey", keySaved);
        }

        public bool IsWheelOfFortuneTutorialPlayed()
        {
            return wheelOfFortuneTutorialPlayed;
        }

        private bool IsTournamentTutorialPlayed()
        {
            return tournamentTutorialPlayed;
        }

        public void SetWheelOfFortuneTutorialPlayed()
        {
            wheelOfFortuneTutorialPlayed = true;
            PlayerPrefs.SetInt("WheelOfFortuneTutorialKey", keySaved);
        }

        public void SetTournamentTutorialPlayed()
        {
            tournamentTutorialPlayed = true;
            PlayerPrefs.SetInt("TournamentTutorialKey", keySaved);
        }

        /// <summary>
        /// Test hooks that force individual popups or animations. The welcome case clears
        /// welcomeDisplayed first so the one-shot check passes again, and any type not listed does
        /// nothing.
        /// </summary>
        public void OnEditorSignal(EditorTestSignalType type)
        {
            switch (type)
            {
                case EditorTestSignalType.DailyBonus:
                    CheckDailyBonus();
                    break;
                case EditorTestSignalType.WelcomePopup:
                    userModel.welcomeDisplayed = false;
                    CheckWelcomePopup();
                    break;
                case EditorTestSignalType.RatePopup:
                    CheckRatePopup();
                    break;
                case EditorTestSignalType.LevelUpPopup:
                    CheckLevelUpPopup();
                    break;
                case EditorTestSignalType.PlayWithFriendsLobby:
                    view.pwfAnimationController.PlayWithFriendsAnimation();
                    break;
                case EditorTestSignalType.PlayWithFriendsKnockLobby:
                    view.pwfAnimationController.PlayKnockAnimation();
                    break;
            }
        }

        /// <summary>
        /// Only the yes action is set; it opens the store URL.
        /// </summary>
        private void PresentNewVersionPopup()
        {
            ConfirmPopup confirmPopup = popupManager.GetConfirmPopup();
            confirmPopup.headerText.text = "TIME FOR SOMETHING NEW";
            confirmPopup.infoText.text = "Want to see what' s hiding in it? Just update & find out! Have Fun & Good Luck!";
            confirmPopup.yesButtonText.text = "<size=45>UPDATE &\nGET LUCK</size>";
            confirmPopup.noButtonText.text = "<size=50>NO, THANKS</size>";
            confirmPopup.yesButtonAction = delegate
            {
                Application.OpenURL(appModel.StoreUrl);
            };
            confirmPopup.Present();
        }

        /// <summary>
        /// The popup is displayed only while the lobby is the top scene, as the condition callback
        /// checks. The display date is recorded when this is called, and CheckRatePopup's waiting
        /// time is measured from it.
        /// </summary>
        public void DisplayRatePopup()
        {
            IWebViewPopup webViewPopup = webViewPopups.CreateNewWebViewPopup();
            webViewPopup.LoadAndConditionalDisplayUrl(appModel.RatePopupUrl, () => GinCamera.GetTopScene().IsLobby(), RatePopupDismissAction, null, true);
            RatePopupUtil.SetDisplayDate(DateTime.Now);
        }

        /// <summary>
        /// Only the "?openStore" close marks the user as having rated. The store is opened only on
        /// Android or iOS builds.
        /// </summary>
        private void RatePopupDismissAction(string actionUrl)
        {
            if (actionUrl.Contains("?openStore"))
            {
                RatePopupUtil.SetUserDidRate();
                if (gaminglib.build.BuildInfo.isAndroid() || gaminglib.build.BuildInfo.isIOS())
                {
                    Application.OpenURL(appModel.StoreUrl);
                }
            }
        }

        private void OnJoinTournament()
        {
            tournament.TournamentSceneManager.ChangeSceneToTournament();
        }

        /// <summary>
        /// Only error codes that cancel the tournament reset the model and disable the logo. The
        /// loading widget is hidden for every error code.
        /// </summary>
        private void OnTournamentError(int errorCode)
        {
            if (tournament.TournamentError.ShouldCancelTournament(errorCode))
            {
                TournamentModel.Reset();
                view.DisableTournamentLogoAndShowError(errorCode);
            }
            loadingWidgetController.HideLoadingWidget();
        }

        /// <summary>
        /// The loading widget waits for the join to finish; OnJoinTournament or OnTournamentError
        /// follows, and the error handler hides the widget.
        /// </summary>
        public void JoinTournamentRequest()
        {
            loadingWidgetController.ShowLoadingWidget(10f, 0.3f);
            TournamentJoinRequestSignal.Dispatch(false);
        }
    }
}
