/*
 * Drives the lobby screen. It reacts to the SceneListener callbacks (loading, loaded, shown,
 * unloading, unloaded) to fade the UI groups, bring carousel items in, play lobby music, run a
 * once-a-second challenge polling coroutine, and reset all of this on leaving. Button handlers
 * mostly forward to the LobbyScreenMediator passed to Init, which therefore has to be set before
 * any callback or handler runs. The create-table flows push neighbouring carousel items off screen
 * and record their positions, then tween them back when the table UI closes. Tutorials lift the
 * highlighted objects above a dark mask under lobbyCanvasGroup and keep their old parents in
 * shared arrays, so that the matching Hide method can put them back.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Serialization;
using net.fendenor.gaminglib.util;
using net.fendenor.gaminglib.logger;
using net.fendenor.gaminglib.audio;
using net.fendenor.ginrummy.director;
using net.fendenor.ginrummy.leaderboard;
using net.fendenor.ginrummy.signals;
using net.fendenor.ginrummy.util;
using TMPro;
using Wellezo.GinRummyPlus.Analytics;
using net.fendenor.ginrummy.campaign;
using net.fendenor.ginrummy.wheeloffortune;

namespace net.fendenor.ginrummy {
	public class LobbyScreenView : strange.extensions.mediation.impl.View, IBackButtonHandler, SceneListener {
		/// <summary>
		/// Holds the enumerator of the running challenge-polling loop so StopCheckingChallenges can
		/// stop that exact instance; it is replaced on every start.
		/// </summary>
		private IEnumerator CheckChallengePopupCoroutine;
		/// <summary>
		/// One cached wait object, reused by every iteration of the polling loop instead of
		/// allocating a new one each second.
		/// </summary>
		private readonly WaitForSeconds WaitForOneSecond = new WaitForSeconds(1f);
		/// <summary>
		/// Set by Init. Only TournamentButtonPressed checks it for null; every other use
		/// dereferences it directly.
		/// </summary>
		private LobbyScreenMediator mediator = null;

		/// <summary>
		/// Slots shared by all three tutorials: each lifted transform sits at the same index as its
		/// old parent in formerParents. Play-now uses three slots, tournament and wheel use the
		/// first two. Starting one tutorial overwrites the slots of another, so only the most
		/// recently shown one can be restored.
		/// </summary>
		private Transform[] tutorialObjects = new Transform[3];
		private Transform[] formerParents = new Transform[3];

		public ProfileView profile = null;
		public Carousel carousel = default(Carousel);
		public Footer footer = default(Footer);
		public CreateTableController createTableUI = null;
		public CreatePrivateTableController createPrivateTableUI = null;
		public GameObject tableContents = null;
		public OnlineFriendsIndicator onlineFriendsIndicator = null;
		public LeaderboardPanelController leaderboardPanel = null;
		public FriendsPanelController friendsPanel;
		public PlayWithFriendsAnimationController pwfAnimationController;
		public GameObject buyCoinsButton;
		public ChallengeMissedNotificationView challengeMissedNotificationView;
		public CanvasGroup lobbyCanvasGroup;
		public GameObject inboxMessageIndicator;
		public WheelOfFortuneLobbyButton wheelOfFortuneLobbyButton;
		public CanvasGroup footerCanvasGroup;

		[Inject] public IPopupManager popupManager { get; set; }
		[Inject] public UserModel userModel { get; set; }
		[Inject] public IAudioManager audioManager { get; set; }
		[Inject] public ScreenshotUtil screenshotUtil { get; set; }
		[Inject] public IPeakLogger logger { get; set; }
		[Inject] public LoadingWidgetController loadingWidget { get; set; }
		[Inject] public LevelUpSignal levelUpSignal { get; set; }
		[Inject] public AllPopupsClosedSignal AllPopupsClosedSignal { get; set; }
		[Inject] public PurchaseVerifiedSignal purchaseVerifiedSignal { get; set; }
		[Inject] public CampaignModel campaignModel { get; set; }
		[Inject] public DisplayHelpViewSignal displayHelpViewSignal { get; set; }
		[Inject] public LobbyModel lobbyModel { get; set; }
		[Inject] public InboxMessageModel inboxMessageModel { get; set; }
		[Inject] public FeaturesAnalytics featuresAnalytics { get; set; }
		[Inject] public FirstUserAnalytics firstUserAnalytics { get; set; }

		/// <summary>
		/// UI groups that FadeInUI and FadeOutUI treat as a unit; the fade of the last element is
		/// the one that fires the FadeOutUI completion callback.
		/// </summary>
		[SerializeField]
		private CanvasGroup[] canvasGroups;

		[SerializeField]
		private PushNotificationListView pushNotificationListView;

		/// <summary>
		/// FormerlySerializedAs keeps scene and prefab values that were saved under the name
		/// lobbyChestView.
		/// </summary>
		[FormerlySerializedAs ("lobbyChestView")] [SerializeField]
		private ChestPanelView _chestPanelView;

		[SerializeField]
		private BackButtonHandler backButtonHandler;

		[SerializeField]
		private GameObject stPatricksRainbow;

		[SerializeField]
		private GameObject stPatricksLeprechaun;

		[SerializeField]
		private GameObject stPatricksPot;

		[SerializeField]
		private GameObject stPatricksBeer;

		/// <summary>
		/// Scene objects found by name in SetStPatricksObjects and cached; the overlay images are
		/// positioned from their world positions.
		/// </summary>
		private GameObject stPatricksLeprechaunPh;
		private GameObject stPatricksBeerPh;
		/// <summary>
		/// Created on first use by ShowTutorialMask; after that it is only activated and
		/// deactivated.
		/// </summary>
		private GameObject mask;

		public GameObject playNowTutorialText;
		public GameObject playNowTutorialHand;

		public GameObject wheelOfFortuneTutorialText;
		public GameObject wheelOfFortuneTutorialHand;

		public GameObject tournamentTutorialText;
		public GameObject tournamentTutorialHand;

		[SerializeField]
		private Material carpetMaterialDefault;

		public GameObject tournamentLogo;
		public AnimationCurve positionInterpolation;
		public AnimationCurve rotationInterpolation;

		private Action retainedPopupAction;
		private RootComponents rootComponents;
		private MeshRenderer carpet;
		/// <summary>
		/// Local positions of every carousel item, captured by DivideCarouselItems. Null means no
		/// divide is pending, which ResetCarouselItems uses as its guard; UnifyCarouselItems clears
		/// it.
		/// </summary>
		private Vector3[] originalItemPosition;
		private AnimationCurve easeInEaseOut = AnimationCurve.EaseInOut (0, 0, 1, 1);

		/// <summary>
		/// Must run before the scene callbacks and button handlers, since nearly all of them use
		/// the mediator.
		/// </summary>
		internal void Init (LobbyScreenMediator mediator) {
			this.mediator = mediator;
		}

		/// <summary>
		/// Intentionally empty: nothing is done while a scene is still loading.
		/// </summary>
		public void SceneLoading (SceneMeta.Type type) {
		}

		/// <summary>
		/// The logo follows the tournament's active state. When the countdown component is missing,
		/// an error is logged and the logo stays visible without a running timer.
		/// </summary>
		public void ShowTournamentLogoIfAvailable() {
			bool isActive = mediator.TournamentModel.IsActive;
			tournamentLogo.SetActive (isActive);

			if (isActive) {
				Countdown countdown = tournamentLogo.GetComponentInChildren <Countdown>();

				if (countdown == null) {
					logger.E ("Countdown component is missing on +" + tournamentLogo.name);
					return;
				}

				long remainingTime = mediator.TournamentModel.RemainingTime;
				countdown.SetRemainingTime ((float)remainingTime);
				countdown.StartCountdown (null);
			}
		}

		/// <summary>
		/// For the lobby, the carousel is faded out here and brought back by SetCarouselPosition in
		/// SceneShown. For any other scene the table contents are hidden and the UI snaps to
		/// invisible, except for BUY_COINS and CHEST_INFO, where the lobby UI is left as it is.
		/// </summary>
		public void SceneLoaded (SceneMeta.Type type, float sceneLoadDuration) {
			if (type.IsLobby ()) {
				// Move all items off screen to be reset later.
				FadeCarouselOut ();
				UpdateCarpetMaterial ();
				ShowTournamentLogoIfAvailable ();
				ShowRootComponents ();
				pwfAnimationController.Initialize (this);
				mediator.RefreshRoomInfo ();
				mediator.lobbyModel.ClearChallenges ();
				mediator.CheckForCountryBasedVideoAd();
				mediator.ProcessDeepLinkData ();
				mediator.RefreshInboxItemCount (userModel.unreadMessages);
				inboxMessageIndicator.SetActive (!InboxMessageModel.DidUserCheckMessagesOnce ());
				mediator.SetWheelButton ();
				// LobbyRoom buttons may still be disabled from an earlier DivideCarouselItems;
				// this turns them back on after one second.
				StartCoroutine (EnableButtonsWithDelay ());
				SetHelpButtonIndicator ();
				carousel.playWithFriends.EvaluateState (userModel.features);
				audioManager.PlayMusic ("Lobby music");
				SetHelpButtonIndicator ();
			} else {
				tableContents.SetActive (false);

				if (!type.IsBuyCoins () && !type.IsChestInfo ()) {
					FadeOutUI (false);
				}
			}

			// Resetting the flag lets the chests-full warning appear again once the player is back
			// from a game.
			if (type.IsGame ()) {
				mediator.ShowGameStartPopup ();
				ChestsFullWarningPopup.didShowOnceBeforeOnThisLobbySession = false;
			}
		}

		/// <summary>
		/// Stopping first guarantees that only one polling loop is ever running.
		/// </summary>
		private void StartCheckingChallenges () {
			StopCheckingChallenges ();
			CheckChallengePopupCoroutine = PresentChallengePopupIfNeeded ();
			StartCoroutine (CheckChallengePopupCoroutine);
			logger.I ("Starting challenge popup coroutine.");
		}

		private void StopCheckingChallenges () {
			if (CheckChallengePopupCoroutine != null) {
				logger.I ("Stopping challenge popup coroutine.");
				StopCoroutine (CheckChallengePopupCoroutine);
			}
		}

		void ShowRootComponents () {
			// FindObjectOfType searches the scene, so the result is looked up once and cached for
			// later lobby loads.
			if (rootComponents == null) {
				rootComponents = FindObjectOfType<RootComponents> ();
			}

			rootComponents.SetActiveRootComponents (true);
		}

		void UpdateCarpetMaterial () {
			// The tagged object is looked up only until it is found. If no object has the Carpet
			// tag, the method returns without changing anything and searches again next time.
			if (carpet == null) {
				GameObject carpetGo = GameObject.FindGameObjectWithTag ("Carpet");

				if (carpetGo == null) {
					return;
				}

				carpet = carpetGo.GetComponent <MeshRenderer>();
			}

			carpet.material = carpetMaterialDefault;
		}

		/// <summary>
		/// The lobby UI fades in with animation only when coming back from the chest scene;
		/// otherwise it snaps visible. Setting didShowLobbyView satisfies one of the preconditions
		/// of CheckLobbyViews, which runs a few lines later.
		/// </summary>
		public void SceneShown (SceneMeta.Type type) {
			if (type.IsLobby ()) {
				tableContents.SetActive (true);
				SceneMeta.Type lastSceneBeforeLobby = GinCamera.GetPreviousScene ();
				bool isTransitionBackFromChestViewScene = lastSceneBeforeLobby.IsChest();
				FadeInUI (isTransitionBackFromChestViewScene);
				buyCoinsButton.SetActive (true);
				lobbyModel.didShowLobbyView = true;

				// Returning from BUY_COINS, INBOX, SETTINGS or CHEST_INFO keeps the carousel where
				// it was. Any other previous scene, such as a game, replays the entry. The
				// non-short-circuit & evaluates every comparison, which gives the same result as
				// && here.
				if (lastSceneBeforeLobby != SceneMeta.Type.BUY_COINS & lastSceneBeforeLobby !=
				    SceneMeta.Type.INBOX & lastSceneBeforeLobby != SceneMeta.Type.SETTINGS &
				    lastSceneBeforeLobby != SceneMeta.Type.CHEST_INFO) {
					// Bring items back to show them "entering"
					SetCarouselPosition ();
				}

				// Campaign checks run before the lobby views are checked, and the login time event
				// is sent on every lobby showing.
				CheckCampaigns ();
				CheckLobbyViews ();
				mediator.SendLoginTimeEvent ();

				// The first lobby arrival straight after the intro scene is reported separately.
				if ((lastSceneBeforeLobby == SceneMeta.Type.INTRO)) {
					firstUserAnalytics.SendLobby ();
				}

				SetStPatricksObjects (true);
			} else {
				tableContents.SetActive (false);
				buyCoinsButton.SetActive (false);
			}
		}

		void SetCarouselPosition () {
			// When the private-table card should be in front and the play-now tutorial is done,
			// the carousel jumps to that card and fades in with animation. Without a front item,
			// GoTo is skipped and the carousel stays faded out.
			if (userModel.ShouldSelectPrivateTable() && mediator.IsPlayNowTutorialPlayed()) {
				int pwfIndex = mediator.SetPlayWithFriendsOrder();

				if (carousel.controller.GetFrontItem()) {
					carousel.controller.GoTo (pwfIndex, false, () => {
						FadeCarouselIn(true);
					});
				}
			} else {
				// Otherwise it goes to the default room, and the fade-in animates only once the
				// play-now tutorial has been played. The private-table order is still updated so
				// the next animation finds it ready.
				int defaultRoom = mediator.GetDefaultRoomIndex();

				carousel.controller.GoTo (defaultRoom, false, () => {
					FadeCarouselIn(mediator.IsPlayNowTutorialPlayed());
				});

				// Set the order of PWF so that it is ready for next animation
				mediator.SetPlayWithFriendsOrder();
			}
		}

		void FadeCarouselIn(bool animate) {
			carousel.controller.FadeIn (animate);
		}

		void FadeCarouselOut() {
			carousel.controller.FadeOut ();
		}

		/// <summary>
		/// Leaving the lobby clears didShowLobbyView and didCheckLobbyViews, so the next visit runs
		/// the popup pass again. It also drops the signal listeners, including any post-popup
		/// action queued by CheckLobbyViews, and stops the polling.
		/// </summary>
		public void SceneUnloading (SceneMeta.Type type) {
			if (type.IsLobby ()) {
				// The player has seen the card in front of PWF already
				// We must mark it so it will only be shown once in a session
				userModel.didShowPrivateTableCardInFrontOnCarousel = true;

				lobbyModel.didShowLobbyView = false;
				lobbyModel.didCheckLobbyViews = false;
				AllPopupsClosedSignal.RemoveAllListeners ();
				StopCheckingChallenges ();
				mediator.lobbyModel.ClearChallenges ();
				audioManager.StopMusic ("Lobby music");

				// An active play-now tutorial is undone so the borrowed room button, text and hand
				// go back to their original parents.
				if (mediator.lobbyModel.IsPlayNowTutorialActive) {
					HidePlayNowTutorial ();
				}

				lobbyModel.didPressPlayNow = false;
				SetStPatricksObjects (false);
			}
		}

		/// <summary>
		/// After the lobby has unloaded, the carousel controller's coroutines are stopped and any
		/// items pushed aside by a create-table flow are snapped back.
		/// </summary>
		public void SceneUnloaded (SceneMeta.Type type) {
			if (type.IsLobby()) {
				if (carousel.controller != null) {
					carousel.controller.StopAllCoroutines();
				}

				ResetCarouselItems();
			}
		}

		private void ResetCarouselItems() {
			// Runs only while a divide is pending. It resets both create-table UIs and moves each
			// item to its recorded position without animation, assuming the item count has not
			// changed since the positions were captured.
			if (originalItemPosition != null) {
				createTableUI.Reset();
				createPrivateTableUI.Reset();
				int numberOfItem = carousel.controller.ItemCount;

				for (int i = 0; i < numberOfItem; i++) {
					carousel.controller[i].gameObject.transform.localPosition = originalItemPosition[i];
				}

				originalItemPosition = null;
			}
		}

		/// <summary>
		/// The help badge shows 0 when there is no agreement or it is mandatory. Otherwise it
		/// counts one per updated flag: ppUpdated and tosUpdated both true give 2, and one of them
		/// gives 1.
		/// </summary>
		public void SetHelpButtonIndicator () {
			if (userModel.userAgreement == null) {
				footer.help.SetCount (0);
				return;
			}

			if (userModel.userAgreement.IsMandatory) {
				footer.help.SetCount (0);
				return;
			}

			int updateCount = 0;

			if (userModel.userAgreement.ppUpdated) {
				updateCount++;
			}

			if (userModel.userAgreement.tosUpdated) {
				updateCount++;
			}

			footer.help.SetCount (updateCount);
		}

		public void TournamentButtonPressed() {
			// The only handler that tolerates a missing mediator; it does nothing in that case.
			if (mediator == null) {
				return;
			}

			mediator.JoinTournamentRequest();

			if (tournamentTutorialText.activeInHierarchy) {
				HideTournamentTutorial();
			}
		}

		public void TutorialButtonPressed() {
			mediator.DispatchTutorialSignal();
		}

		/// <summary>
		/// Also clears the settings badge that ShowPushNotificationListView(true) sets to 1.
		/// </summary>
		public void SettingButtonPressed () {
			GinCamera.AddScene (SceneMeta.Type.SETTINGS);
			footer.settings.SetCount (0);
		}

		/// <summary>
		/// The help button stays disabled until ScreenShotCallback runs, so repeated taps cannot
		/// start overlapping captures.
		/// </summary>
		public void HelpButtonPressed () {
			screenshotUtil.TakeScreenshot (ScreenShotCallback, 1280);
			footer.help.button.interactable = false;
		}

		public void FriendsButtonPressed () {
			// Always send a get friends request here.
			// Local data can alter leading to faulty team state
			mediator.SendGetFriendsRequest ();

			// The panel is filled from the local list right away; OnFriendsReceived refreshes it
			// again when it is called.
			RefreshFriendsTab ();
			friendsPanel.Show ();
		}

		public void WheelButtonPressed() {
			mediator.WheelButtonPressed();
			mediator.questEventAnalytics.SendClickEvent();

			// The wheel tutorial is dismissed by the same tap that it points at.
			if (wheelOfFortuneTutorialText.activeInHierarchy) {
				HideWheelOfFortuneTutorial();
			}
		}

		private void RefreshFriendsTab() {
			// Guests with no friends get the empty-state content instead of a list.
			if (userModel.IsGuestAndDoesNotHaveAnyFriends()) {
				friendsPanel.SetFriendsLeaderboardEmptyContent();
			} else {
				friendsPanel.SetFriends(userModel.GetSortedFriendListWithInvitables());
			}
		}

		public void LeaderboardButtonPressed() {
			// Always send a get friends request here.
			// Local data can alter leading to faulty team state
			mediator.SendGetFriendsRequest ();
			// The panel opens on the Daily tab; its content arrives later through
			// LeaderboardDataReceived.
			leaderboardPanel.Show();
			leaderboardPanel.SelectTab(LeaderboardPanelController.LeaderboardType.Daily);
			mediator.FetchLeaderboard();
		}

		private void ScreenShotCallback (Texture2D screenshotTexture) {
			displayHelpViewSignal.Dispatch ("LobbyScreenScreenshot", screenshotTexture);
			footer.help.button.interactable = true;
		}

		public void BuyCoinsButtonPressed () {
			// Records where the purchase started before the mediator begins the buy-coins flow.
			userModel.purchaseModel = new PurchaseModel("lobby", "normal", "shop");
			mediator.BuyCoinsButtonPressed();
		}

		public void InboxButtonPressed () {
			inboxMessageIndicator.SetActive (false);
			GinCamera.AddScene (SceneMeta.Type.INBOX);
		}

		public void ShowLoadingWidget () {
			loadingWidget.ShowLoadingWidget (10f, 0.3f);
		}

		public void PlayNow (LobbyRoom lr)  {
			// The full-inventory warning takes precedence: no tutorial is dismissed and no room is
			// joined while it applies.
			if (mediator.ShouldWarnAboutFullInventory()) {
				ShowChestsFullWarningPopup();
				return;
			}

			if (playNowTutorialText.activeInHierarchy) {
				HidePlayNowTutorial();
			}

			mediator.gameModel.tableJoinType = "play_now_room";
			mediator.OnPlayNowPressed (lr);
		}

		public void CreateTable(LobbyRoom lr) {
			if (mediator.ShouldWarnAboutFullInventory()) {
				ShowChestsFullWarningPopup();
				return;
			}

			// A null room falls back to the front item; the as-cast gives null if that item is not
			// a LobbyRoom.
			if (lr == null) {
				lr = carousel.controller.GetFrontItem () as LobbyRoom;
			}

			// Neighbours move off screen now, and the table UI's close callback brings them back
			// through UnifyCarouselItems.
			DivideCarouselItems(lr);

			createTableUI.DisplayCreateTableUI(lr, () => {UnifyCarouselItems ();});
		}

		private void ShowChestsFullWarningPopup() {
			// The session flag is set before the popup is shown; SceneLoaded resets it when a game
			// scene loads.
			ChestsFullWarningPopup.didShowOnceBeforeOnThisLobbySession = true;
			_chestPanelView.Toggle();
			ChestsFullWarningPopup popup = popupManager.GetChestsFullWarningPopup();
			popup.Present();
		}

		public void CreatePrivateTable() {
			// While the private-table animation is running, it is reset and the full-inventory
			// check is skipped entirely.
			if (mediator.lobbyModel.IsPrivateTableAnimationActive) {
				pwfAnimationController.Reset();
			} else if (mediator.ShouldWarnAboutFullInventory()) {
				ShowChestsFullWarningPopup();
				return;
			}

			featuresAnalytics.SendFeaturePrivateTableEvent("click");

			// A locked card shows only the tip notification; the create UI is not opened.
			if (carousel.playWithFriends.State == LobbyPlayWithFriends.LockState.LOCKED) {
				ShowLockedPrivateTableNotification();
			} else {
				DivideCarouselItems(carousel.playWithFriends);

				// On close, the cancel event is sent and the carousel is unified. Once the last
				// item's tween completes, either the carousel stays on the private-table card and
				// calls gotoCallback directly, or it animates to the default room with
				// gotoCallback as the completion.
				createPrivateTableUI.DisplayCreateTableUI(carousel.playWithFriends, () => {
					Action gotoCallback = () => { mediator.ShouldShowWheelOfFortuneTutorial(); };

					Action actionToCollapseMask = (() => {
						if (userModel.ShouldSelectPrivateTable() && mediator.IsPlayNowTutorialPlayed()) {
							gotoCallback();
							gotoCallback = null;
						} else {
							int defaultRoom = mediator.GetDefaultRoomIndex();
							carousel.controller.GoTo (defaultRoom, true, gotoCallback);
						}
					});

					featuresAnalytics.SendFeaturePrivateTableEvent("cancel");
					UnifyCarouselItems(actionToCollapseMask);
				});
			}
		}

		public void ConnectNow () {
			mediator.ConnectNow ();
		}

		public void InviteFriends () {
			mediator.InviteFriends ();
		}

		public void ShowWinStreakPopup () {
			WinStreakPopup win = popupManager.GetWinStreakPopup (profile);
			win.Present ();
		}

		public void ShowUnclaimedChests () {
			_chestPanelView.ClaimChests(false);
		}

		public void ShowChestTutorial () {
			_chestPanelView.ShowTutorial ();
		}

		public ChestPanelView GetChestView () {
			return _chestPanelView;
		}

		public void OpenChest(ChestOpenResponse response) {
			// The chest scene reads the response under the key ChestOpenResponse.
			Dictionary<string, object> chestSceneParameters = new Dictionary<string, object>() { { "ChestOpenResponse", response } };
			tableContents.SetActive(false);
			// The scene is added only after the last UI group has finished fading out.
			FadeOutUI(true, () => {
				GinCamera.AddScene(SceneMeta.Type.CHEST, chestSceneParameters);// Now after the shadow is out, enable scene addition to avoid glitches.
			});
		}

		public void ShowLevelUpPopup () {
			var levelUpPopup = popupManager.GetLevelUpPopup ();
			levelUpPopup.Present ();
		}

		public void SendLevelUpSignal () {
			levelUpSignal.Dispatch (1);
		}

		public void SendPurchaseEventSignal () {
			purchaseVerifiedSignal.Dispatch ();
		}

		public void ShowPushNotificationListView(bool autoShow) {
			pushNotificationListView.Show(autoShow, this.lobbyCanvasGroup);
			// An automatic showing also sets the settings badge to 1; SettingButtonPressed clears
			// it.
			if(autoShow) {
				footer.settings.SetCount(1);
			}
		}

		public void ShowTutorialWarningPopup () {
			// The defeat popup is recorded before the popup is fetched. The green button starts
			// the tutorial and the gray one only dismisses.
			TutorialWarningPopup.InformDefeatPopupShow ();
			var tutorialWarningPopup = popupManager.GetTutorialWarningPopup (TutorialWarningPopup.State.FIRST_DEFEAT);
			tutorialWarningPopup.greenButtonAction = (this.TutorialButtonPressed);
			tutorialWarningPopup.grayButtonAction = (delegate {
				tutorialWarningPopup.Dismiss ();
			});

			tutorialWarningPopup.Present ();
		}

		public void ShowLeaveTableAutoKickPopup () {
			var popup = popupManager.GetInfoPopup ();
			popup.headerText.text = "SORRY...";
			popup.infoText.text = "You hadn't played 3 in a row on your turns and you were kicked out from table.";
			popup.SetButtonText ("CLOSE");
			popup.Present ();
		}

		public void ShowNotEnoughChipsNotification () {
			// The prefab is loaded from Resources on every call and parented under the TopCanvas
			// with worldPositionStays false, so it keeps its prefab layout. Nothing in this method
			// removes it.
			GameObject canvas = GameObject.FindWithTag("TopCanvas");
			GameObject notificationPrefab = Resources.Load ("NotEnoughChipsNotification") as GameObject;
			GameObject view = Instantiate (notificationPrefab);
			view.transform.SetParent(canvas.transform, false);
		}

		public void ShowCampaignSuccessNotificationView (CampaignNotificationView.ResultType resultType, long chips) {
			// The guest flag is passed so the notification can vary for guest users; the fail
			// variant below differs only in the prefab it loads.
			GameObject canvas = GameObject.FindWithTag("TopCanvas");
			GameObject notificationPrefab = Resources.Load ("CampaignSuccessNotificationView") as GameObject;
			CampaignNotificationView view = Instantiate (notificationPrefab).GetComponent <CampaignNotificationView>();
			view.transform.SetParent(canvas.transform, false);
			view.ShowAndDestroy(resultType, chips, userModel.user.IsGuest);
		}

		public void ShowCampaignFailNotificationView(CampaignNotificationView.ResultType resultType, long chips) {
			GameObject canvas = GameObject.FindWithTag("TopCanvas");
			GameObject notificationPrefab = Resources.Load ("CampaignFailNotificationView") as GameObject;
			CampaignNotificationView view = Instantiate (notificationPrefab).GetComponent <CampaignNotificationView>();
			view.transform.SetParent(canvas.transform, false);
			view.ShowAndDestroy(resultType, chips, userModel.user.IsGuest);
		}

		public void ShowChallengeMissedNotificationView() {
			challengeMissedNotificationView.Open(0.3f, 5.0f);
		}

		public void ShowWelcomePopup () {
			WelcomePopup welcomePopup = popupManager.GetWelcomePopup ();
			welcomePopup.tutorialPressedDelegate = () => {
				mediator.DispatchTutorialSignal ();
			};

			welcomePopup.Present ();
		}

		#region Carousel Item Handling

		/// <summary>
		/// The item presses the create table button - arrange the others to make room for the new table.
		/// </summary>
		/// <param name="item">Item.</param>
		private void DivideCarouselItems(CarouselItem item) {
			// Records every item's position, disables LobbyRoom buttons and finds the chosen
			// item's index. It then tweens (n-1)/2 neighbours on each side off screen, wrapping
			// around the ends. Example with 5 items and the chosen one at index 0: left goes to 4
			// and 3, right goes to 1 and 2.
			int numberOfItems = carousel.controller.ItemCount;

			if (originalItemPosition == null) {
				originalItemPosition = new Vector3[numberOfItems];
			}

			// Stays 0 when the item is not in the carousel.
			int itemIndex = 0;

			for (int i = 0; i < numberOfItems; i++) {
				CarouselItem currentItem = carousel.controller[i];

				if (currentItem == item) {
					itemIndex = i;
				}

				originalItemPosition[i] = currentItem.transform.localPosition;

				// Exact-type comparison: subclasses of LobbyRoom are neither disabled here nor
				// re-enabled in EnableButtonsWithDelay.
				if (currentItem.GetType() == typeof (LobbyRoom)) {
					(currentItem as LobbyRoom).SetButtonEnabled(false);
				}
			}

			// assume the number of items are odd. Eg: 5, create table at position 3 will take places of 2 items on each side (1, 2, 3, 4, 5) 
			int numberOfItemPlacesLeftAndRight = (numberOfItems - 1) / 2;

			float canvasWidth = ViewUtil.GetCanvasSize().x;
			// Example: a canvas 1280 wide with a scale factor of 1 gives 640 + 250 = 890. Every
			// left neighbour goes to -890 and every right one to +890, so they stack at those
			// points.
			float offscreenX = canvasWidth * 0.5f + ViewUtil.GetCanvasScaleFactor () * 250f; // To bring the cards from offscreen
			Vector3 left = new Vector3 (-offscreenX, 0f, 0f); // Card on left from origin
			Vector3 right = new Vector3 (offscreenX, 0f, 0f); // Card on right from origin

			for (int i = 0; i < numberOfItemPlacesLeftAndRight; ++i) {
				int leftItemIndex = itemIndex - (i + 1);
				// Wraps negative indices, for example -1 becomes n-1.
				leftItemIndex = (leftItemIndex < 0) ? numberOfItems + leftItemIndex : leftItemIndex;
				int rightItemIndex = (itemIndex + i + 1) % numberOfItems;

				Transform leftCarouselItemTransform = carousel.controller[leftItemIndex].transform;

				// Any running tween is killed so the new move does not compete with it.
				if (DOTween.IsTweening(leftCarouselItemTransform)) {
					leftCarouselItemTransform.DOKill();
				}

				leftCarouselItemTransform.DOLocalMove (left, 0.5f).SetEase (Ease.InBack);

				Transform rightCarouselItemTransform = carousel.controller[rightItemIndex].transform;

				if (DOTween.IsTweening(rightCarouselItemTransform)) {
					rightCarouselItemTransform.DOKill();
				}

				rightCarouselItemTransform.DOLocalMove (right, 0.5f).SetEase (Ease.InBack);
			}
		}

		/// <summary>
		/// Redo the actions performed by "DivideCarouselItems"
		/// </summary>
		private void UnifyCarouselItems(System.Action callback = null) {
			// Requires the positions recorded by DivideCarouselItems. Each item tweens back with
			// OutBack, and only the last index's tween carries the callback; all tweens last 0.5
			// s, so they end together.
			int numberOfItems = carousel.controller.ItemCount;

			for (int i = 0; i < numberOfItems; ++i) {
				// Call the callback after the last item is animated
				Action lastItemCallback = (i == numberOfItems - 1) ? callback : null;
				Transform currentCarouselItemTransform = carousel.controller[i].transform;

				if (DOTween.IsTweening(currentCarouselItemTransform)) {
					currentCarouselItemTransform.DOKill();
				}

				// The target position is read when the tween is created, so clearing the array
				// afterwards does not affect the tweens already running.
				currentCarouselItemTransform.DOLocalMove (originalItemPosition[i], 0.5f).SetEase (Ease.OutBack).OnComplete(() => {
					if (lastItemCallback != null) {
						lastItemCallback();
					}
				});
			}

			StartCoroutine (EnableButtonsWithDelay ());
			originalItemPosition = null; // Coroutine will handle the rest of it
		}

		/// <summary> After the animating is finished enable the buttons for the items. </summary>
		private IEnumerator EnableButtonsWithDelay() {
			// The one-second wait outlasts the 0.5 s tweens before the room buttons become usable
			// again.
			yield return new WaitForSeconds(1f);

			int numberOfItems = carousel.controller.ItemCount;

			for (int i = 0; i < numberOfItems; ++i) {
				CarouselItem currentItem = carousel.controller[i];

				if (currentItem.GetType() == typeof (LobbyRoom)) {
					(currentItem as LobbyRoom).SetButtonEnabled(true);
				}
			}
		}
		#endregion

		public void LeaderboardDataReceived(LeaderboardResponse leaderboardResponse) {
			// The countdown uses the seconds the mediator reports. Guests with no friends get an
			// empty friend list; everyone else gets friends sorted by chips with the player
			// included.
			leaderboardPanel.StartDailyLeaderboardCountdownTimer(mediator.GetRemainingSecondsForDailyLeaderboard());
			bool isGuestUserAndNoFriends = userModel.IsGuestAndDoesNotHaveAnyFriends();
			List<Friend> friends = isGuestUserAndNoFriends ? new List<Friend>() : userModel.GetFriendListSortedByChipsIncludingMe();
			leaderboardPanel.SetContent (leaderboardResponse.top25.user_list, friends, leaderboardResponse.daily.user_list);
		}

		public void OnFriendsReceived() {
			// Both friend callbacks refresh the online count; a status change updates only that
			// friend's entry.
			SetOnlineFriendsCount(userModel.GetNumberOfOnlineFriends());
			RefreshFriendsTab();
		}

		public void OnFriendStatusChanged(FriendStatusChangeResponse response) {
			SetOnlineFriendsCount(userModel.GetNumberOfOnlineFriends());
			UpdateFriendsTab(FriendsPanelController.FriendStatusChange.Updated, response.userId);
		}

		public void UpdateFriendsTab(FriendsPanelController.FriendStatusChange statusChange, string updatedFriendId) {
			// Only a visible panel is patched; a hidden one is rebuilt the next time
			// FriendsButtonPressed opens it.
			if (friendsPanel.IsCanvasEnabled()) {
				friendsPanel.UpdateFriends(updatedFriendId, statusChange, userModel);
			}
		}

		public void SetOnlineFriendsCount(int count) {
			onlineFriendsIndicator.SetCount(count);
		}

		private void ShowLockedPrivateTableNotification() {
			// SamTip is the notification id used for this tip; timeout is 20 in whatever unit the
			// notification manager uses.
			Notification notification = new Notification();
			notification.id = Notification.NotificationId.SamTip;
			notification.message = "KEEP PLAYING TO UNLOCK SPECIAL FEATURES!\n" +
			                       "Inviting is simple - Random Players can't join your table without your invitation.\n" +
			                       "Set your own rules - STRAIGHT GIN or GiN & KNOCK";
			notification.timeout = 20;
			mediator.notificationManager.ShowNotification(notification);
		}

		private void FadeInUI (bool animate) {
			// Running fades are killed first. Raycasts are re-enabled immediately, even while an
			// animated fade-in is still running.
			foreach (var panel in canvasGroups) {
				if (DOTween.IsTweening(panel)) {
					panel.DOKill();
				}

				if (animate) {
					panel.DOFade (1, 0.35f);
				} else {
					panel.alpha = 1;
				}

				panel.blocksRaycasts = true;
			}
		}

		/// <summary>
		/// Each group fades over 0.23 s with OutCirc, or snaps to 0. Raycasts are blocked at once.
		/// OnComplete fires only for the last group; it runs synchronously when not animating and
		/// never runs if canvasGroups is empty.
		/// </summary>
		private void FadeOutUI (bool animate, Action OnComplete = null) {
			for (int i = 0; i < canvasGroups.Length; i++) {
				CanvasGroup panel = canvasGroups[i];
				bool isLast = (i == canvasGroups.Length - 1);

				if (DOTween.IsTweening(panel)) {
					panel.DOKill();
				}

				if (animate) {
					panel.DOFade (0, 0.23f).SetEase (Ease.OutCirc).OnComplete (delegate {
						if (OnComplete != null && isLast) {
							OnComplete (); // Execute callback action after last UI group fades out.
						}
					});
				} else {
					panel.alpha = 0;

					if (OnComplete != null && isLast) {
						OnComplete (); // Execute callback action after last UI group fades out.
					}
				}

				panel.blocksRaycasts = false;
			}
		}

		public void ShowTournamentTutorial() {
			// The active flag is set immediately, but the visuals wait one frame in the coroutine.
			mediator.lobbyModel.IsTournamentTutorialActive = true;
			_chestPanelView.Disable();
			StartCoroutine (ShowTournamentTutorialAfterFrame());
		}

		private IEnumerator ShowTournamentTutorialAfterFrame() {
			// wait for the layout group to update
			yield return null;
			// Drawing order follows the SetAsLastSibling calls: mask, then text, then logo, then
			// hand on top. SetParent keeps world positions, so the lifted objects stay where they
			// were on screen.
			mediator.SetTournamentTutorialPlayed();
			ShowTutorialMask();

			tournamentTutorialText.SetActive (true);
			tournamentTutorialText.transform.SetAsLastSibling ();

			tutorialObjects[0] = tournamentLogo.transform;
			formerParents[0] = tutorialObjects[0].transform.parent;
			tutorialObjects[0].transform.SetParent (lobbyCanvasGroup.transform);
			tutorialObjects[0].gameObject.SetActive (true);
			tutorialObjects[0].transform.SetAsLastSibling ();

			tutorialObjects[1] = tournamentTutorialHand.transform;
			formerParents[1] = tutorialObjects[1].transform.parent;
			tutorialObjects[1].transform.SetParent (lobbyCanvasGroup.transform);
			tutorialObjects[1].gameObject.SetActive (true);
			tutorialObjects[1].transform.SetAsLastSibling ();
		}

		public void ShowPlayNowTutorial() {
			// Sets the active flag that SceneUnloading checks to undo this tutorial.
			mediator.lobbyModel.IsPlayNowTutorialActive = true;
			_chestPanelView.Disable();
			StartCoroutine (ShowPlayNowTutorialAfterFrame());
		}

		private IEnumerator ShowPlayNowTutorialAfterFrame() {
			// wait for the layout group to update
			yield return null;
			mediator.SetPlayNowTutorialPlayed();
			ShowTutorialMask();

			playNowTutorialText.SetActive (true);
			playNowTutorialText.transform.SetAsLastSibling ();

			// Assumes the front carousel item is a LobbyRoom; its first button and play-now text
			// are lifted above the mask together with the hand.
			LobbyRoom lobbyRoom = carousel.controller.GetFrontItem () as LobbyRoom;
			tutorialObjects[0] = lobbyRoom.buttons[0].transform;
			formerParents[0] = tutorialObjects[0].transform.parent;
			tutorialObjects[0].transform.SetParent (lobbyCanvasGroup.transform);
			tutorialObjects[0].gameObject.SetActive (true);
			tutorialObjects[0].transform.SetAsLastSibling ();

			tutorialObjects[1] = lobbyRoom.playNowText.transform;
			formerParents[1] = tutorialObjects[1].transform.parent;
			tutorialObjects[1].transform.SetParent (lobbyCanvasGroup.transform);
			tutorialObjects[1].gameObject.SetActive (true);
			tutorialObjects[1].transform.SetAsLastSibling ();

			tutorialObjects[2] = playNowTutorialHand.transform;
			formerParents[2] = tutorialObjects[2].transform.parent;
			tutorialObjects[2].transform.SetParent (lobbyCanvasGroup.transform);
			tutorialObjects[2].gameObject.SetActive (true);
			tutorialObjects[2].transform.SetAsLastSibling (); // Put "Play Now" on top of all room
		}

		private void HidePlayNowTutorial() {
			// Restores all three slots. The hand and text are deactivated, while the room button
			// and play-now text stay active under their original parents.
			_chestPanelView.Enable();
			mediator.lobbyModel.IsPlayNowTutorialActive = false;
			HideTutorialMask();

			tutorialObjects[0].SetParent (formerParents[0]);
			tutorialObjects[1].SetParent (formerParents[1]);
			tutorialObjects[2].SetParent (formerParents[2]);

			playNowTutorialText.SetActive (false);
			playNowTutorialHand.SetActive (false);
		}

		public void ShowWheelOfFortuneTutorial() {
			// didShowWheelOfFortuneTutorial is recorded as well as the active flag.
			mediator.lobbyModel.IsWheelOfFortuneTutorialActive = true;
			mediator.lobbyModel.didShowWheelOfFortuneTutorial = true;
			_chestPanelView.Disable();
			StartCoroutine (ShowWheelOfFortuneTutorialAfterFrame());
		}

		private void ShowTutorialMask() {
			// The image is anchored 0..1 with a zero sizeDelta and parented with
			// worldPositionStays false, so it stretches over the whole lobby canvas at 66% black.
			// On later calls the mask is only activated, and the tutorial objects are then placed
			// after it.
			if (mask == null) {
				// Show mask to darken screen and emphasize popups
				mask = new GameObject ();
				mask.name = "TutorialMask";
				var image = mask.AddComponent<Image> ();
				image.color = ViewUtil.GetColorWithAlpha (Color.black, 0.66f);
				RectTransform rectTransform = mask.GetComponent <RectTransform>();
				rectTransform.anchorMin = Vector2.zero;
				rectTransform.anchorMax = Vector2.one;
				rectTransform.sizeDelta = Vector2.zero;
				mask.transform.SetParent (lobbyCanvasGroup.gameObject.transform, false);
				mask.transform.SetAsLastSibling ();
			} else {
				mask.SetActive (true);
			}
		}

		private void HideTutorialMask() {
			if (mask != null) {
				mask.SetActive (false);
			}
		}

		/// <summary>
		/// Besides lifting the wheel button and hand, this hides the footer by setting its alpha to
		/// 0; raycasts are left unchanged, and HideWheelOfFortuneTutorial sets the alpha back to 1.
		/// </summary>
		private IEnumerator ShowWheelOfFortuneTutorialAfterFrame() {
			// wait for the layout group to update
			yield return null;
			mediator.SetWheelOfFortuneTutorialPlayed();
			ShowTutorialMask();

			wheelOfFortuneTutorialText.SetActive (true);
			wheelOfFortuneTutorialText.transform.SetAsLastSibling ();

			tutorialObjects[0] = wheelOfFortuneLobbyButton.transform;
			formerParents[0] = tutorialObjects[0].transform.parent;
			tutorialObjects[0].transform.SetParent (lobbyCanvasGroup.transform);
			tutorialObjects[0].gameObject.SetActive (true);
			tutorialObjects[0].transform.SetAsLastSibling ();

			tutorialObjects[1] = wheelOfFortuneTutorialHand.transform;
			formerParents[1] = tutorialObjects[1].transform.parent;
			tutorialObjects[1].transform.SetParent (lobbyCanvasGroup.transform);
			tutorialObjects[1].gameObject.SetActive (true);
			tutorialObjects[1].transform.SetAsLastSibling ();
			footerCanvasGroup.alpha = 0.0f;
		}

		private void HideWheelOfFortuneTutorial() {
			_chestPanelView.Enable();
			mediator.lobbyModel.IsWheelOfFortuneTutorialActive = false;
			HideTutorialMask();

			tutorialObjects[0].SetParent(formerParents[0]);
			tutorialObjects[1].SetParent(formerParents[1]);

			wheelOfFortuneTutorialText.SetActive(false);
			wheelOfFortuneTutorialHand.SetActive(false);
			footerCanvasGroup.alpha = 1.0f;
		}

		/// <summary>
		/// Restores only the two slots that ShowTournamentTutorialAfterFrame filled.
		/// </summary>
		private void HideTournamentTutorial() {
			_chestPanelView.Enable();
			mediator.lobbyModel.IsTournamentTutorialActive = false;
			HideTutorialMask();

			tutorialObjects[0].SetParent(formerParents[0]);
			tutorialObjects[1].SetParent(formerParents[1]);

			tournamentTutorialText.SetActive(false);
			tournamentTutorialHand.SetActive(false);
		}

		void CheckCampaigns () {
			campaignModel.CheckChipLost ();
			campaignModel.CheckForBlockedCampaign ();
			campaignModel.CheckForCampaignsToTriggerOnLobby ();
		}

		public void CheckLobbyViews () {
			// The inbox deep link and the chest reward animation each end the check without
			// setting didCheckLobbyViews, so a later call can still run the popup pass. That pass
			// requires the lobby on top, the lobby shown, both the daily bonus and quest event
			// responses, and no earlier pass this visit.
			if (CheckForInboxDeepLink ()) {
				return;
			}

			if (CheckForChestRewardAnimations ()) {
				return;
			}

			if (!GinCamera.GetTopScene().IsLobby() || !lobbyModel.didShowLobbyView || !lobbyModel.didReceiveDailyBonusResponse || !lobbyModel.didReceiveQuestEventResponse || lobbyModel.didCheckLobbyViews) {
				return;
			}

			lobbyModel.didCheckLobbyViews = true;
			// The popups are checked first; the post-popup action is fetched afterwards.
			bool lobbyPopupShown = mediator.CheckForLobbyPopups();

			Action postPopupAction = mediator.GetPostPopupAction();

			// If a popup opened another scene over the lobby, the post-popup action is skipped and
			// only the polling starts.
			if (!GinCamera.GetTopScene().IsLobby()) {
				StartCheckingChallenges();
				return;
			}

			// Instantly check for challenge popup unless another one is shown
			if (postPopupAction == null) {
				StartCheckingChallenges();
				return;
			}

			Action action = () => {
				postPopupAction();
				StartCheckingChallenges();
			};

			// When a lobby popup is showing, the action waits for AllPopupsClosedSignal once;
			// otherwise it runs at once.
			if (lobbyPopupShown) {
				AllPopupsClosedSignal.AddOnce(action);
			} else {
				action();
			}
		}

		private bool CheckForInboxDeepLink() {
			// shouldOpenMessages is not cleared here, so this branch fires on every call while it
			// is set and the lobby is on top.
			if (GinCamera.GetTopScene().IsLobby() && inboxMessageModel.shouldOpenMessages) {
				logger.I("Opening inbox via deep link.");
				GinCamera.AddScene(SceneMeta.Type.INBOX);
				return true;
			}

			return false;
		}

		private bool CheckForChestRewardAnimations() {
			if (GinCamera.GetPreviousScene().IsChest() && mediator.ChestModel.ShouldAnimatePrivateTableReward) {
				logger.I("Playing private table animation as chest reward.");
				// The flag is cleared before playing so the reward animation runs only once.
				mediator.ChestModel.ShouldAnimatePrivateTableReward = false;
				_chestPanelView.Toggle();
				pwfAnimationController.PlayChestRewardAnimation();
				return true;
			}

			return false;
		}

		public void HandleBackButton() {
			// Panels are offered the back press in a fixed order, and the first one that consumes
			// it ends the chain. The quit popup appears only when none of them consumes it.
			if (leaderboardPanel.HandleBackButtonPress()) {
				logger.D("LeaderboardPanel consumed back button press event");
			} else if (friendsPanel.HandleBackButtonPress()) {
				logger.D("FriendsPanel consumed back button press event");
			} else if (createTableUI.HandleBackButtonPress()) {
				logger.D("CreateTableUI consumed back button press event");
			} else if (createPrivateTableUI.HandleBackButtonPress()) {
				logger.D("CreatePrivateTableUI consumed back button press event");
			} else {
				ShowQuitGamePopup();
			}
		}

		private void ShowQuitGamePopup() {
			ConfirmPopup confirmQuitGame = popupManager.GetConfirmPopup();
			confirmQuitGame.headerText.text = "QUIT GAME";
			confirmQuitGame.infoText.text = "Are you sure you want to quit?";
			confirmQuitGame.noButtonText.text = "NO";
			confirmQuitGame.yesButtonText.text = "YES";
			confirmQuitGame.noButtonAction = () => confirmQuitGame.Dismiss();
			// YES quits the application directly; NO only dismisses the popup.
			confirmQuitGame.yesButtonAction = () => Application.Quit();
			confirmQuitGame.Present();
		}

		private IEnumerator PresentChallengePopupIfNeeded() {
			// Endless loop that asks the mediator once per second. It ends only through
			// StopCoroutine, or when Unity stops the coroutine because the object is disabled or
			// destroyed.
			while (true) {
				yield return WaitForOneSecond;
				mediator.PresentChallengePopupIfNeeded();
			}
		}

		public void ShowTournamentKickPopup(string reason) {
			InfoPopup popup = popupManager.GetInfoPopup();
			popup.headerText.text = "SORRY...";
			popup.infoText.text = reason;
			popup.SetButtonText("CLOSE");
			popup.Present();
		}

		public void DisableTournamentLogoAndShowError(int errorCode) {
			tournamentLogo.SetActive(false);
			InfoPopup popup = popupManager.GetInfoPopup();
			popup.headerText.text = "SORRY...";
			// Error code 4 selects the finished message; every other code shows the unavailable
			// message.
			popup.infoText.text = (errorCode == 4) ? "Lucky Vegas event has finished. Good luck next time!" :
				"Lucky Vegas is currently unavailable.";
			popup.SetButtonText("CLOSE");
			popup.Present();
		}

		public void Activate() {
			// Activate and Deactivate are paired: the mediator is switched together with the
			// view's back-button registration.
			mediator.Activate();
			backButtonHandler.Register(this);
		}

		public void Deactivate() {
			mediator.Deactivate();
			backButtonHandler.Unregister(this);
		}

		protected override void OnDestroy() {
			base.OnDestroy();
			// Runs after the base cleanup so the mediator is deactivated and back-button handling
			// unregistered even if Deactivate was never called.
			Deactivate();
		}

		public void SetStPatricksObjects(bool isVisible) {
			if (isVisible) {
				// Placeholders are searched by name until found, then cached. A missing
				// placeholder hides its overlay, while the rainbow and pot are shown regardless.
				if (stPatricksLeprechaunPh == null) {
					stPatricksLeprechaunPh = GameObject.Find ("StPatricksLeprechaunPH");
				}

				if (stPatricksBeerPh == null) {
					stPatricksBeerPh = GameObject.Find ("StPatricksLobbyBeerPH");
				}

				Vector2 canvasSize = ViewUtil.GetCanvasSize ();

				if (stPatricksLeprechaunPh == null) {
					stPatricksLeprechaun.SetActive(false);
				} else {
					// The world position becomes a 0..1 viewport point and is scaled by the canvas
					// size. For example, a viewport point of (0.5, 0.25) on a 1280x720 canvas
					// gives (640, 180).
					Vector3 screenPosition = Camera.main.WorldToViewportPoint(stPatricksLeprechaunPh.transform.position);
					RectTransform rt = stPatricksLeprechaun.GetComponent<RectTransform> ();
					rt.anchoredPosition = new Vector2 (canvasSize.x * screenPosition.x, canvasSize.y * screenPosition.y);
					stPatricksLeprechaun.SetActive (true);
				}

				if (stPatricksBeerPh == null) {
					stPatricksBeer.SetActive(false);
				} else {
					Vector3 screenPosition = Camera.main.WorldToViewportPoint(stPatricksBeerPh.transform.position);
					RectTransform rt = stPatricksBeer.GetComponent<RectTransform> ();
					rt.anchoredPosition = new Vector2 (canvasSize.x * screenPosition.x, canvasSize.y * screenPosition.y);
					stPatricksBeer.SetActive (true);
				}

				stPatricksRainbow.SetActive(true);
				stPatricksPot.SetActive(true);
			} else {
				stPatricksRainbow.SetActive (false);
				stPatricksPot.SetActive (false);
				stPatricksLeprechaun.SetActive (false);
				stPatricksBeer.SetActive (false);
			}
		}

		/// <summary>
		/// Profile widget references; the chips and level text are formatted through the
		/// TextMeshPro SetText overload with a {0} placeholder. The percentage is assigned to the
		/// slider unchanged.
		/// </summary>
		[Serializable]
		public struct LobbyProfile {
			public Image image;
			public TextMeshProUGUI chips;
			public TextMeshProUGUI level;
			public Slider slider;

			public void SetImage (Sprite sprite) {
				image.sprite = sprite;
			}

			public void SetChips (long chips)   {
				this.chips.SetText ("{0}", chips);
			}

			public void SetLevel (int level)   {
				this.level.SetText ("level: {0}", level);
			}

			public void SetPercentage (int percentage)  {
				slider.value = percentage;
			}
		}

		/// <summary>
		/// Badge on a footer button. A positive count shows the indicator and the number; zero or a
		/// negative count hides both and stores "0".
		/// </summary>
		[Serializable]
		public struct NotificationButton {
			public Button button;
			public Image indicator;
			public TextMeshProUGUI count;

			public void SetCount (int i) {
				if (i > 0) {
					indicator.gameObject.SetActive (true);
					count.gameObject.SetActive (true);
					count.text = i.ToString();
				} else {
					indicator.gameObject.SetActive (false);
					count.gameObject.SetActive (false);
					count.text = 0.ToString();
				}
			}
		}

		/// <summary>
		/// Groups the carousel parts. DivideCarouselItems, UnifyCarouselItems and
		/// EnableButtonsWithDelay reach items through the controller's indexer, not through rooms.
		/// </summary>
		[Serializable]
		public struct Carousel {
			public CarouselController controller;
			public LobbyWildCard wildCard;
			public LobbyPlayWithFriends playWithFriends;
			public LobbyRoom[] rooms;
		}

		/// <summary>
		/// Footer buttons; help and settings are the NotificationButtons whose badges this view
		/// sets.
		/// </summary>
		[Serializable]
		public struct Footer {
			public Button leaders;
			public NotificationButton friends;
			public NotificationButton inbox;
			public NotificationButton help;
			public NotificationButton settings;
			public Button tutorial;
			public Button wheel;
		}

		/// <summary>
		/// String keys naming lobby scene parameters.
		/// </summary>
		public static class SceneParameter {
			public const string AUTOKICK = "AUTO_KICK";
			public const string NOCHIPS = "NO_CHIPS";
			public const string TournamentKick = "KickedFromTournament";
		}
	}
}
