/*
 * Connects the game table's view to the game, user and quest models and to the server response
 * signals. Each handler either updates the view directly or turns the response into an event on
 * gameModel.StateMachine. setupFsm defines which handler runs for each state/event pair, and
 * player actions (Play, PickCard, Pass) feed the same machine. Private flags such as
 * shouldShowGameEndPopup, didShowGameEndPopup, knockInProgress and didBlockKnockOnPause carry
 * end-of-game decisions across app pauses, batched replays and knock animations. OnRegister must
 * run before any signal arrives, and AddListeners and RemoveListeners subscribe and unsubscribe
 * the same set of handlers.
 */
using net.fendenor.ginrummy.director;
using net.fendenor.ginrummy.util;
using net.fendenor.ginrummy.util.statemachine;
using net.fendenor.ginrummy.wheeloffortune;
using net.fendenor.ginrummy.billing;
using net.fendenor.ginrummy.popup;
using net.fendenor.ginrummy.campaign;
using net.fendenor.ginrummy.signals;
using net.fendenor.ginrummy.tournament;

using net.fendenor.gaminglib.logger;
using net.fendenor.gaminglib.fsm;
using net.fendenor.gaminglib.util;
using net.fendenor.gaminglib.network;
using TMPro;
using Facebook.Unity;
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Collections;
using System.Collections.Generic;
using strange.extensions.mediation.impl;
using net.fendenor.gaminglib.audio;
using System.Linq;
using DG.Tweening;

namespace net.fendenor.ginrummy.game
{
    using GameStartPopup = GameStartPopup;
    using ChallengeUser = ChallengeUser;

    using MovementEffects;

    /**
	 * Mediator class of the view
     */
	public class GameScreenMediator : Mediator
	{
		/// <summary>
		/// The injected concrete view is stored only through the IGameScreenView property, so every
		/// method in this class reaches the view through that interface.
		/// </summary>
		[Inject] public GameScreenView concreteView { set { this.view = value; } }
		[Inject] public UserModel userModel { get; set; }
		[Inject] public GameModel gameModel { get; set; }
		[Inject] public INetworkService networkService { get; set; }
		[Inject] public PassRequestSignal passRequestSignal { get; set; }
		[Inject] public IPopupManager popupManager { get; set; }
		[Inject] public ICoroutineRunner coroutineRunner { get; set; }
		[Inject] public IPeakLogger logger { get; set; }
		[Inject] public IAudioManager audioManager { get; set; } 
		[Inject] public INotificationManager notificationManager { get; set; }
		[Inject] public MyPickTurnStartedSignal myPickTurnStartedSignal { get; set; }
		[Inject] public MyPickTurnEndedSignal myPickTurnEndedSignal { get; set; }
		[Inject] public PlayerPressedSortButtonSignal playerPressedSortButtonSignal { get; set; }
		[Inject] public ProductModel productModel { get; set; }
		[Inject] public DisplayGameEndPopupSignal displayGameEndPopupSignal { get; set; }
		[Inject] public CampaignModel campaignModel { get; set; }
	
		[Inject] public ApplicationPausedSignal ApplicationPausedSignal { get; set; }
		[Inject] public InboxCountSignal InboxCountSignal { get; set; }
		[Inject] public ExclusiveOfferCountChangedSignal ExclusiveOfferCountChangedSignal { get; set; }
		[Inject] public LeaveTableSignal LeaveTableSignal { get; set; }
		[Inject] public StartGameSignal StartGameSignal { get; set; }
		[Inject] public PassSignal PassSignal { get; set; }
		[Inject] public PlayerPlaySignal PlayerPlaySignal { get; set; }
		[Inject] public OpponentPlaySignal OpponentPlaySignal { get; set; }
		[Inject] public TurnChangeSignal TurnChangeSignal { get; set; }
		[Inject] public DeckFinishSignal DeckFinishSignal { get; set; }
		[Inject] public UserJoinedSignal UserJoinedSignal { get; set; }
		[Inject] public UserLeftSignal UserLeftSignal { get; set; }
		[Inject] public EndGameSignal EndGameSignal { get; set; }
		[Inject] public RoundFinishSignal RoundFinishSignal { get; set; }
		[Inject] public TimeBonusSignal TimeBonusSignal { get; set; }
		[Inject] public UserInfoChangeSignal UserInfoChangeSignal { get; set; }
		[Inject] public InvitableUserListSignal InvitableUserListSignal { get; set; }
		[Inject] public IncomingFriendshipSignal IncomingFriendshipSignal { get; set; }
		[Inject] public SentFriendshipSignal SentFriendshipSignal { get; set; }
		[Inject] public QuestEventCompleteSignal QuestEventCompleteSignal { get; set; }
		[Inject] public RestoreGameSignal RestoreGameSignal { get; set; }
		[Inject] public JoinTableSignal JoinTableSignal { get; set; }
		[Inject] public LoginSuccessSignal LoginSuccessSignal { get; set; }
		[Inject] public AutoPickRoomSignal AutoPickRoomSignal { get; set; }
		[Inject] public PlayNowRequestSignal PlayNowRequestSignal { get; set; }
		[Inject] public HowToPlayActivatedSignal HowToPlayActivatedSignal { get; set; }
		[Inject] public ShowQuestEventNotificationSignal ShowQuestEventNotificationSignal { get; set; }
		[Inject] public GetFriendsRequestSignal GetFriendsRequestSignal { get; set; }
		[Inject] public PopupDisplayedSignal PopupDisplayedSignal { get; set; }
		[Inject] public PopupDismissedSignal PopupDismissedSignal { get; set; }
		[Inject] public QuestEventSignal QuestEventSignal { get; set; }
		[Inject] public AutoSortSwitchedSignal autoSortSwitchedSignal { get; set; }
		[Inject] public ShowGameStartPopupSignal ShowGameStartPopupSignal { get; set; }
		[Inject] public ChestModel ChestModel { get; set; }
		[Inject] public GiftSetTableVisibilitySignal GiftSetTableVisibilitySignal { get;set; }
		[Inject] public ChestOpenSignal ChestOpenSignal { get; set; }
		[Inject] public WinStreakDataUpdateSignal WinStreakDataUpdateSignal { get; set; }
		[Inject] public DisplayTextChatSignal DisplayTextChatSignal { get; set; }


		/// <summary>
		/// Thresholds compared against the deadwood that would remain after the highest deadwood
		/// card is discarded. At 0 or below the Gin button is offered; at 10 or below the Knock
		/// button is offered, unless the table is gin-only.
		/// </summary>
		private const int KNOCK_LIMIT = 10;
		private const int GIN_LIMIT = 0;
		/// <summary>
		/// Seconds waited before the local player's turn UI starts, so the opponent's play
		/// animation can finish first. TimerTurn and HandleMyTurnFirstCardTake both use it, and
		/// HandleMyTurnFirstCardTake skips it on turn 1.
		/// </summary>
		private const float OPPONENT_PLAY_ANIMATION_DELAY = 1.75f;
		
		/// <summary>
		/// PlayerPrefs key that defaults to true and is set to false once the private-table tip has
		/// been shown, so the tip appears a single time per device.
		/// </summary>
		public const string FIRST_PRIVATE_TABLE = "FirstPrivateTable";

		public IGameScreenView view { get; set; }
		/// <summary>
		/// Set by OnLeaveTable only for a no-chips leave that happens after the game started. It is
		/// passed to the meld scene as NO_CHIPS and cleared when a game starts or the meld
		/// transition runs.
		/// </summary>
		private bool leaveTableReceivedBecauseOfNotEnoughChips;
		/// <summary>
		/// Holds the opponent's play, stored by HandleOpponentPlay on OPPONENT_TURN →
		/// WAITING_TURN_CHANGE. HandleMyTurnPickState replays it on the view when the turn reaches
		/// this player and then clears it.
		/// </summary>
		private PlayResponse opponentPlayResponse;
		/// <summary>
		/// Kept from OnEndGame until HandleEndRound hands it to the meld scene as GAME_END and
		/// nulls it. This is separate from gameModel.endGameResponse, which ShowGameEndPopup
		/// checks.
		/// </summary>
		public EndGameResponse endGameResponse;
		/// <summary>
		/// Built in OnEndGame with the coin delta captured. The action nulls this field when it
		/// runs, so a later invocation through the field finds null and the profile is updated at
		/// most once per end game.
		/// </summary>
		public Action retainedCoinAnimation;
		/// <summary>
		/// Copy of gameModel.questEventResponse taken at the end of a game.
		/// CheckQuestProgressStatus reads this copy, not the model's current value.
		/// </summary>
		public QuestEventResponse questEventResponse;
		/// <summary>
		/// True from the moment GameStartPopup is displayed until it is dismissed. Wheel components
		/// are only moved above the popup while it is true.
		/// </summary>
		public bool isGameStartPopupPresented;
		/// <summary>
		/// Handle of the running DisableAndEnableCards coroutine, kept so that a new call can kill
		/// the pending re-enable before starting its own timer.
		/// </summary>
		private CoroutineHandle temporaryCardDisablerHandle;
		private int roundId;
		/// <summary>
		/// Set when the server times out this player's pass turn. The delayed first-card-take chain
		/// checks it, so the pass button never shows after a timeout. OnStartGame resets it.
		/// </summary>
		private bool didReceivePassTimeout;
		/// <summary>
		/// Set when the player presses Pass. OnPass uses it to tell a chosen pass apart from a
		/// server-forced one, and only the forced one triggers the missed-turn notice.
		/// </summary>
		private bool didSendPassRequest;
		/// <summary>
		/// Limits the chip offer to once per game; OnStartGame resets it.
		/// </summary>
		private bool didShowChipOfferNotification;
		/// <summary>
		/// Reset only when round 1 starts, so the "already started a challenge with this rival"
		/// notice appears at most once per game rather than once per round.
		/// </summary>
		private bool didShowQuestCannotProgressNotification;
		/// <summary>
		/// True while a knock animation plays. It is cleared by KnockAnimationFinished, or by
		/// RecoverFromKnock when the app resumes or the end popup is shown.
		/// </summary>
		private bool knockInProgress;
		/// <summary>
		/// Quest progress message held back during this player's turn. OnTurnChange shows it once
		/// the turn passes to the opponent.
		/// </summary>
		private string questEventNotificationMessage;
		/// <summary>
		/// shouldShowGameEndPopup marks a result that is waiting to be shown, and
		/// didShowGameEndPopup stops a second display. Both are reset when a game starts or a table
		/// is joined.
		/// </summary>
		private bool shouldShowGameEndPopup;
		private bool didShowGameEndPopup;
		/// <summary>
		/// Set when a meld play arrives inside a replayed batch and the knock animation is skipped.
		/// It lets OnLeaveTable switch scenes even for a no-chips leave, and is then cleared.
		/// </summary>
		private bool didBlockKnockOnPause;


		/// <summary>
		/// Looks up the object tagged "TopCanvas" on first use and caches its transform in
		/// topCanvas. The lookup throws if no such object exists.
		/// </summary>
		public Transform TopCanvas {
			get { return topCanvas ?? (topCanvas = GameObject.FindWithTag("TopCanvas").transform); }
		}

		/// <summary>
		/// Initializes the view with this mediator, then builds the state machine starting at
		/// GAME_START. Signals that drive the machine must not arrive before this has run.
		/// </summary>
		public override void OnRegister ()
		{
			base.OnRegister ();
			view.Init (this);
			setupFsm ();
		}

		/// <summary>
		/// Each subscription here has a matching removal in RemoveListeners. A handler added
		/// without its removal would keep receiving signals after the mediator is gone.
		/// </summary>
		public void AddListeners()
		{
			ApplicationPausedSignal.AddListener(OnApplicationPaused);
			InboxCountSignal.AddListener(OnInboxCountReceived);
			ExclusiveOfferCountChangedSignal.AddListener(OnExclusiveOfferCountChanged);
			LeaveTableSignal.AddListener (OnLeaveTable);
			StartGameSignal.AddListener (OnStartGame);
			PassSignal.AddListener (OnPass);
			PlayerPlaySignal.AddListener (OnPlayerPlay);
			OpponentPlaySignal.AddListener (OnOpponentPlay);
			TurnChangeSignal.AddListener (OnTurnChange);
			DeckFinishSignal.AddListener (OnDeckFinish);
			UserJoinedSignal.AddListener (OnUserJoin);
			UserLeftSignal.AddListener (OnUserLeave);
			EndGameSignal.AddListener (OnEndGame);
			RoundFinishSignal.AddListener (OnRoundFinish);
			TimeBonusSignal.AddListener (OnTimeBonusRequest);
			UserInfoChangeSignal.AddListener (OnUserInfoChange);
			InvitableUserListSignal.AddListener (OnInvitableUserListSignal);
			IncomingFriendshipSignal.AddListener (OnIncomingFriendshipSignal);
			SentFriendshipSignal.AddListener (OnSentFriendshipSignal);
			QuestEventCompleteSignal.AddListener (OnQuestEventCompleteSignal);
			RestoreGameSignal.AddListener (OnGameRestore);
			JoinTableSignal.AddListener (OnJoinTable);
			LoginSuccessSignal.AddListener (OnLoginSuccess);
			AutoPickRoomSignal.AddListener (OnAutoPickRoom);
			HowToPlayActivatedSignal.AddListener (OnHowToPlayActivated);
			ShowQuestEventNotificationSignal.AddListener (OnShowQuestEventNotification);
			PopupDisplayedSignal.AddListener (OnPopupDisplayed);
			PopupDismissedSignal.AddListener (OnPopupDismissed);
			QuestEventSignal.AddListener (OnQuestEvent);
			autoSortSwitchedSignal.AddListener(OnAutoSortSwitch);
			ChestOpenSignal.AddListener(OnChestOpen);
			WinStreakDataUpdateSignal.AddListener(OnWinStreakDataUpdate);
		}

		public void RemoveListeners()
		{
			ApplicationPausedSignal.RemoveListener(OnApplicationPaused);
			InboxCountSignal.RemoveListener(OnInboxCountReceived);
			ExclusiveOfferCountChangedSignal.RemoveListener(OnExclusiveOfferCountChanged);
			LeaveTableSignal.RemoveListener (OnLeaveTable);
			StartGameSignal.RemoveListener (OnStartGame);
			PassSignal.RemoveListener (OnPass);
			PlayerPlaySignal.RemoveListener (OnPlayerPlay);
			OpponentPlaySignal.RemoveListener (OnOpponentPlay);
			TurnChangeSignal.RemoveListener (OnTurnChange);
			DeckFinishSignal.RemoveListener (OnDeckFinish);
			UserJoinedSignal.RemoveListener (OnUserJoin);
			UserLeftSignal.RemoveListener (OnUserLeave);
			EndGameSignal.RemoveListener (OnEndGame);
			RoundFinishSignal.RemoveListener (OnRoundFinish);
			TimeBonusSignal.RemoveListener (OnTimeBonusRequest);
			UserInfoChangeSignal.RemoveListener (OnUserInfoChange);
			InvitableUserListSignal.RemoveListener (OnInvitableUserListSignal);
			IncomingFriendshipSignal.RemoveListener (OnIncomingFriendshipSignal);
			SentFriendshipSignal.RemoveListener (OnSentFriendshipSignal);
			QuestEventCompleteSignal.RemoveListener (OnQuestEventCompleteSignal);
			RestoreGameSignal.RemoveListener (OnGameRestore);
			JoinTableSignal.RemoveListener (OnJoinTable);
			LoginSuccessSignal.RemoveListener (OnLoginSuccess);
			AutoPickRoomSignal.RemoveListener (OnAutoPickRoom);
			HowToPlayActivatedSignal.RemoveListener (OnHowToPlayActivated);
			ShowQuestEventNotificationSignal.RemoveListener (OnShowQuestEventNotification);
			PopupDisplayedSignal.RemoveListener (OnPopupDisplayed);
			PopupDismissedSignal.RemoveListener (OnPopupDismissed);
			QuestEventSignal.RemoveListener (OnQuestEvent);
			autoSortSwitchedSignal.RemoveListener(OnAutoSortSwitch);
			ChestOpenSignal.RemoveListener (OnChestOpen);
			WinStreakDataUpdateSignal.RemoveListener(OnWinStreakDataUpdate);
		}

		/// <summary>
		/// Reacts only to GameStartPopup. It records that the popup is up and, when the game scene
		/// is on top, lifts the quest components above the popup.
		/// </summary>
		private void OnPopupDisplayed (Type popupType)
		{
			if (popupType == typeof (GameStartPopup)) {
				isGameStartPopupPresented = true;
				if (GinCamera.GetTopScene ().IsGame ()) {
					ShowQuestEventComponentsOverPopup ();
				}
			}
		}

		/// <summary>
		/// Moves the wheel components back into the HUD before clearing the flag, because
		/// ShowQuestEventComponentsOverPopup only acts while the flag is true.
		/// </summary>
		private void OnPopupDismissed (Type popupType)
		{
			if (popupType == typeof (GameStartPopup)) {
				ResetQuestEventComponentsOverPopup ();
				isGameStartPopupPresented = false;
			}
		}

		/// <summary>
		/// Hiding always goes through. Showing is skipped while the win-streak recover panel is
		/// open, so the two panels never show together.
		/// </summary>
		private void SetWheelPopupNotificationActive (bool isActive)
		{
			if (!isActive) {
				view.WheelPopupNotification.gameObject.SetActive (false);
				return;
			}
			if (view.WinStreakRecoverPanel.IsOpen) {
				return;
			}
			view.WheelPopupNotification.gameObject.SetActive (true);
		}

		/// <summary>
		/// Cache behind TopCanvas; it stays null until that property is first read.
		/// </summary>
		private Transform topCanvas;

		/// <summary>
		/// Runs only while the start popup is up and the wheel button applies. The wheel button and
		/// panel are reparented to TopCanvas so they draw above the popup. The branches are checked
		/// in order: no opponent shows any pending quest; a friend opponent greys the button; an
		/// opponent the quest cannot progress against greys it; otherwise the quest is shown.
		/// ShouldShowWheelButton has already ensured questEventResponse is non-null before
		/// GetNotificationQuest is called.
		/// </summary>
		public void ShowQuestEventComponentsOverPopup ()
		{
			if (isGameStartPopupPresented && ShouldShowWheelButton ()) {
				view.WheelPanelButton.transform.SetParent (TopCanvas, false);
				view.WheelPanel.transform.SetParent (TopCanvas, false);
				User opponent = gameModel.Opponent;
				// With no opponent yet, uid 0 is passed so the quest lookup is done without a
				// rival.
				long opponentUid = opponent == null ? 0 : opponent.uid;
				Quest notificationQuest = gameModel.questEventResponse.GetNotificationQuest (opponentUid, gameModel.TableInfo.gameType, gameModel.TableInfo.bet, gameModel.safeChips);
				if (opponent == null) {
					if (notificationQuest != null) {
						SetWheelPopupNotificationActive (true);
						view.WheelPopupNotification.transform.SetParent (TopCanvas, false);
						string questEventDescription = gameModel.questInfoResponse == null ? null : gameModel.questInfoResponse.GetQuestInfoWithId (notificationQuest.missionId);
						Sprite questSprite = view.WheelPanel.GetComponent<WheelOfFortuneIcons> ().GetSprite (notificationQuest.missionId, notificationQuest.missionData);
						view.WheelPopupNotification.SetQuest (notificationQuest.GetFormattedMissionText (), questSprite, questEventDescription);
					}
				} else if (userModel.GetFriendWithUserId (opponent.uid) != null) {
					// The notification is returned to the HUD before it is hidden, so it does not
					// stay parented to the top canvas in a hidden state.
					view.WheelPopupNotification.transform.SetParent (view.HUD.uiComponents.transform, false);
					SetWheelPopupNotificationActive (false);
					notificationManager.ShowNotification("Oops...\nUnfortunately Lucky Spin events could not progress against friend.", Notification.defaultTimeout, Notification.NotificationId.QuestEvent);
					view.WheelPanelButton.SetGray("Oops...\nUnfortunately Lucky Spin events could not progress against friend.");
				} else if (gameModel.questEventResponse != null && !gameModel.questEventResponse.CanProgressAgainstUser (opponent.uid)) {
					view.WheelPopupNotification.transform.SetParent (view.HUD.uiComponents.transform, false);
					SetWheelPopupNotificationActive (false);
					notificationManager.ShowNotification("Oops...\nUnfortunately Lucky Spin events could not progress against this rival.", Notification.defaultTimeout, Notification.NotificationId.QuestEvent);
					view.WheelPanelButton.SetGray("Oops...\nUnfortunately Lucky Spin events could not progress against this rival.");
				} else if (notificationQuest != null) {
					SetWheelPopupNotificationActive (true);
					view.WheelPopupNotification.transform.SetParent (TopCanvas, false);
					string questEventDescription = gameModel.questInfoResponse == null ? null : gameModel.questInfoResponse.GetQuestInfoWithId (notificationQuest.missionId);
					Sprite questSprite = view.WheelPanel.GetComponent<WheelOfFortuneIcons> ().GetSprite (notificationQuest.missionId, notificationQuest.missionData);
					view.WheelPopupNotification.SetQuest (notificationQuest.GetFormattedMissionText (), questSprite, questEventDescription);
				}
			}
		}

		/// <summary>
		/// Undoes the reparenting done for the popup. SetAsFirstSibling puts the wheel button first
		/// among the HUD components, which in Unity UI draws it beneath its later siblings.
		/// </summary>
		public void ResetQuestEventComponentsOverPopup ()
		{
			view.WheelPanelButton.transform.SetParent (view.HUD.uiComponents.transform, false);
			view.WheelPanelButton.transform.SetAsFirstSibling ();
			view.WheelPanel.transform.SetParent (view.HUD.overlayCanvas.transform, false);
			view.WheelPopupNotification.transform.SetParent (view.HUD.uiComponents.transform, false);
			SetWheelPopupNotificationActive (false);
		}

		/// <summary>
		/// The button needs a quest response that asks for it, and it is never shown on tournament
		/// tables.
		/// </summary>
		public bool ShouldShowWheelButton ()
		{
			QuestEventResponse questEventResponse = gameModel.questEventResponse;
			bool shouldShowWheelButton = questEventResponse != null && questEventResponse.ShouldShowWheelPanelButton () && !gameModel.IsTournamentTable;
			return shouldShowWheelButton;
		}

		private void OnAutoPickRoom ()
		{
			PlayNowRequestSignal.Dispatch ();
		}

		/// <summary>
		/// Run and group sorting share the same follow-up: recompute the deadwood and set
		/// highlights, then move the cards to their new slots over 0.5 seconds.
		/// </summary>
		public void RunButtonPressed ()
		{
			view.Hand.RunConsecutiveSort ();
			view.Hand.SetDeadwoodAndCardHighlights ();
			view.Hand.InvalidateCardPositions (0.5f);
		}

		public void GroupButtonPressed ()
		{
			view.Hand.GroupConsecutiveSort ();
			view.Hand.SetDeadwoodAndCardHighlights ();
			view.Hand.InvalidateCardPositions (0.5f);
		}

		public void SortButtonPressed ()
		{
			playerPressedSortButtonSignal.Dispatch ();
		}

		/// <summary>
		/// Called with the new deadwood total. It updates the label and re-evaluates the Knock and
		/// Gin buttons against the current game state.
		/// </summary>
		public void OnDeadwoodValueChange (int deadwoodValue)
		{
			view.SetDeadwoodValue (deadwoodValue);
			CheckKnockButtonState (gameModel.GameState, deadwoodValue);
		}

		/// <summary>
		/// Finds the highest-value deadwood card, leaving out gameModel.unthrowable. If there is
		/// none, it returns before hiding anything, so the buttons keep their previous state.
		/// Otherwise both buttons are hidden and shown again only if the conditions below hold.
		/// Example: deadwood 14, highest card worth 5 and not in a set gives 9, so Knock(9) is
		/// offered. The same card with deadwood 5 gives 0, so Gin is offered.
		/// </summary>
		public void CheckKnockButtonState (FsmState state, int deadwoodValue)
		{
			Card highestDeadwood = view.GetHighestDeadwood (gameModel.unthrowable);
			if (highestDeadwood == null) {
				return;
			}
			view.HideKnockButton ();
			view.HideGinButton ();
			// Knock and Gin are offered only in the throw phase, while no card is being dragged, from turn 3 on,
			// because the first two turns are pass/pick turns.
			if (state == FsmState.MY_TURN_THROW
			    && gameModel.HandState == HandState.STABLE
			    && gameModel.turnInfo != null
			    && gameModel.turnInfo.turnId >= 3
			   ) {
				int possibleDeadwood = CalculatePossibleDeadwoodValue (highestDeadwood, deadwoodValue);
				if (possibleDeadwood <= GIN_LIMIT) {
					// The Gin sound plays at most once per turn; OnTurnChange resets the flag.
					if (!gameModel.audioParamWheeSoundPlayedInCurrentTurn) {
						gameModel.audioParamWheeSoundPlayedInCurrentTurn = true;
						audioManager.PlayRandomSfx (new string[] {
							"Display Gin Button 1",
							"Display Gin Button 2"
						});
					}
					view.ShowGinButton ();
					// The card that would be discarded for Gin is stored and darkened.
					// OnTurnChange clears it.
					gameModel.cardForGin = highestDeadwood;
					highestDeadwood.Darken ();
				} else if (possibleDeadwood <= KNOCK_LIMIT && !gameModel.TableInfo.isOnlyGin) {
					view.ShowKnockButton (possibleDeadwood);
					if (view.IsInSet (highestDeadwood)) {
						highestDeadwood.Darken ();
					}
				}
			}
		}

		/// <summary>
		/// A card that is part of a set does not count as deadwood, so discarding it leaves the
		/// total unchanged. Otherwise its value is subtracted. Example: 12 deadwood minus a 7 gives
		/// 5.
		/// </summary>
		public int CalculatePossibleDeadwoodValue (Card knockCard, int deadwoodValue)
		{
			return view.IsInSet (knockCard) ? deadwoodValue : deadwoodValue - knockCard.Value;
		}

		/// <summary>
		/// Pausing with a round or game result pending marks the popup as owed. Resuming in the
		/// game scene, outside MELD_START, shows the end popup or schedules the round-finish
		/// notice. Resuming during a knock cancels the animation, owes the popup for a later
		/// trigger, and leaves for the lobby on a no-chips leave. Pausing while cards are being
		/// dealt jumps the deal to its end without animation.
		/// </summary>
		public void OnApplicationPaused (bool paused)
		{
			if (paused) {
				if (gameModel.endGameResponse != null || gameModel.roundFinishResponse != null) {
					if (!didShowGameEndPopup) {
						shouldShowGameEndPopup = true;
					}
				}
			}
			// The popup check runs before knock recovery, so the shouldShowGameEndPopup set during
			// recovery is only acted on by a later end-game or round-finish path.
			if (!paused && shouldShowGameEndPopup && !didShowGameEndPopup && GinCamera.GetTopScene ().IsGame () && gameModel.StateMachine.State != FsmState.MELD_START) {
				if (gameModel.endGameResponse != null) {
					ShowGameEndPopup ();
				} else if (gameModel.roundFinishResponse != null) {
					StartCoroutine (DelayedRoundFinishOnPauseNotification (gameModel.roundFinishResponse));
				}
			}
			if (!paused && knockInProgress) {
				knockInProgress = false;
				view.RecoverFromKnock ();
				shouldShowGameEndPopup = true;
				// Leaving the state machine in a knock state after a cancelled animation would
				// leave it waiting for CLIENT_KNOCK_FINISHED, which no animation will now send.
				if (gameModel.StateMachine.State == FsmState.WAITING_KNOCK_ANIMATION || gameModel.StateMachine.State == FsmState.KNOCK_ANIMATION_STARTED) {
					gameModel.StateMachine.State = FsmState.WAITING_GAME_START;
				}
				if (leaveTableReceivedBecauseOfNotEnoughChips) {
					ResetAndSwitchToLobbyScreen (false, true);
				}
			}
			if (paused && gameModel.StateMachine.State == FsmState.SHUFFLE_AND_DEAL) {
				view.Deck.StopDealing ();
				view.Deck.Reset ();
				view.OnShuffleEnd (false);
			}
		}

		public void OnInboxCountReceived(int count)
		{
			view.SetInboxCount (count);
		}

		/// <summary>
		/// The offer count changed, so the inbox badge is redrawn from the user model's unread
		/// total.
		/// </summary>
		public void OnExclusiveOfferCountChanged()
		{
			view.SetInboxCount (userModel.unreadMessages);
		}

		/// <summary>
		/// Always clears the score board and resets the wheel button.
		/// </summary>
		public void OnLeaveTable (LeaveTableResponse response)
		{
			view.HUD.scorePopup.ClearScoreBoard();
			view.WheelPanelButton.Reset ();
			// A no-chips leave counts only after the game has started. The scene switch is skipped
			// only for a live, no-chips leave while no knock was skipped; that case is carried
			// into the meld scene through NO_CHIPS. Tournament tables switch scenes only when no
			// end-game result exists, otherwise ShowGameEndPopup performs the switch.
			leaveTableReceivedBecauseOfNotEnoughChips = !response.beforeStart && response.noChips;
			if (!leaveTableReceivedBecauseOfNotEnoughChips || response.inBatch || didBlockKnockOnPause) {
				if (gameModel.IsTournamentTable) {
					if (gameModel.endGameResponse == null){
						gameModel.LastTournamentGameResult = GameEndType.LOST_GAME_TOURNAMENT_SCENE;
						ResetAndSwitchToTournamentScreen();
					}
				}
				else {
					ResetAndSwitchToLobbyScreen(response.autoKick, response.noChips);
				}
			}
			// Cleared on every leave so one skipped knock affects only this leave decision.
			didBlockKnockOnPause = false;
		}

		private void ResetAndSwitchToTournamentScreen(){
			view.Reset();
			gameModel.Reset();
			TournamentSceneManager.ChangeSceneToTournament();
		}

		/// <summary>
		/// Resets the per-game flags and records the round for CheckQuestProgressStatus. The state
		/// is set to GAME_START only when the meld scene is not on top.
		/// </summary>
		public void OnStartGame(StartGameResponse startGameResponse)
		{
			if (!GinCamera.GetTopScene ().IsMeld ()) {
				gameModel.GameState = FsmState.GAME_START;
			}
			leaveTableReceivedBecauseOfNotEnoughChips = false;
			view.HUD.ShowBottomPanel();
			view.ShowWinStreakMeterOrScoreButton();
			didReceivePassTimeout = false;
			didSendPassRequest = false;
			didShowChipOfferNotification = false;
			shouldShowGameEndPopup = false;
			didShowGameEndPopup = false;
			didBlockKnockOnPause = false;
			this.roundId = startGameResponse.roundId;
            GiftSetTableVisibilitySignal.Dispatch(true);

            // Only round 1 re-arms the quest-conflict notice, so it is shown once per game.
            if (startGameResponse.roundId == 1)
			{
				didShowQuestCannotProgressNotification = false;
			}

			if (gameModel.questEventResponse != null && gameModel.questEventResponse.isSuccess())
			{
				view.WheelPanelButton.SetQuestComplete(gameModel.questEventResponse.CompleteFreeSpinQuestCount, gameModel.questEventResponse.CompleteBoostSpinQuestCount, true);
			}

			// Friends are requested only when the wheel button is visible.
			if (view.WheelPanelButton.gameObject.activeInHierarchy)
			{
				GetFriendsRequestSignal.Dispatch();
			}

			CheckAutoSortRewardNotification();
			CheckChatRewardNotification();

			// Runs on the Timing scheduler, not the coroutine runner, so it does not depend on
			// this component's coroutines.
			Timing.RunCoroutine(ShowWinStreakRecoveredIfNecessary());
		}

		/// <summary>
		/// Needs a recovered streak flag, a present opponent and winLoseCount of at least 2. The
		/// flag is cleared before the 0.75 second wait, so a second call from OnUserInfoChange
		/// during the wait does not post the chat lines twice.
		/// </summary>
		private IEnumerator<float> ShowWinStreakRecoveredIfNecessary(){
			if (gameModel.DidOpponentRecoverWinStreak && gameModel.Opponent != null &&  gameModel.Opponent.winLoseCount >= 2){
					gameModel.DidOpponentRecoverWinStreak = false;
					yield return Timing.WaitForSeconds(0.75f);
					DisplayTextChatSignal.Dispatch(true, "I brought back my WINNING STREAK!");
					DisplayTextChatSignal.Dispatch(true, "Break one more time,\nif you can?!");
			}
		}

		/// <summary>
		/// One-shot: the chest model flag is consumed before the notice is shown. In the message,
		/// {0} is the feature name and {1} is the day count. For example, 3 remaining days gives
		/// "Your 3 days AUTO SORT feature...".
		/// </summary>
		public void CheckAutoSortRewardNotification ()
		{
			if (!ChestModel.ShouldAnimateAutoSortReward)
			{
				return;
			}
			ChestModel.ShouldAnimateAutoSortReward = false;
			view.DeadwoodPanel.AutoSortSwitched (true);
			double duration = userModel.features.auto_card_sort.GetRemainingDays();
			string message = string.Format ("Your {1} days {0} feature that you earned from the MYSTERY SAFE is ready to use now.", "AUTO SORT", duration);
			notificationManager.ShowNotification (message, Notification.defaultTimeout, Notification.NotificationId.ChestRewardAutoSort);
		}

		/// <summary>
		/// Same one-shot pattern as the auto-sort reward, for the chat feature, without a panel
		/// animation.
		/// </summary>
		public void CheckChatRewardNotification ()
		{
			if (!ChestModel.ShouldAnimateChatReward)
			{
				return;
			}
			ChestModel.ShouldAnimateChatReward = false;
			double duration = userModel.features.chat.GetRemainingDays();
			string message = string.Format ("Your {1} days {0} feature that you earned from the MYSTERY SAFE is ready to use now.", "CHAT", duration);
			notificationManager.ShowNotification (message, Notification.defaultTimeout, Notification.NotificationId.ChestRewardChat);
		}

		private void CloseOpponentView()
		{
			view.CloseOpponentView ();
		}

		/// <summary>
		/// Failed responses are ignored. For this player, the pass event carries animate =
		/// !inBatch. If the player never pressed Pass, the server passed on their behalf, so the
		/// missed-turn warning is shown and click logging is switched on.
		/// </summary>
		public void OnPass (PassResponse passResponse)
		{
			if (!passResponse.isSuccess()) {
				return;
			}

			if (userModel.user.uid == passResponse.uid) {
				gameModel.StateMachine.HandleEvent(FsmEvent.SERVER_PASS_RESPONSE_FOR_ME, !passResponse.inBatch);
				if (!didSendPassRequest) { 
					notificationManager.ShowNotification ("Missed Last Turn! If you don't play 3 times in a row, you will be kicked out from table and lost your wager.", Notification.defaultTimeout, Notification.NotificationId.MissedTurn);
					if (!gameModel.shouldLogClicks) {
						gameModel.shouldLogClicks = true;
						logger.I ("Click logs are enabled.");
					}
				}
			} else if (gameModel.Opponent.uid == passResponse.uid) {
				// The rival's pass animation plays only for live responses, and its callback
				// starts this player's pick turn.
				if (!passResponse.inBatch) {
					this.view.RivalPassed(() => {
						RivalPassedAnimationFinished();
					});
				}
			}
		}

		/// <summary>
		/// A meld play goes to the knock path first. An auto-played turn is handled as a timeout,
		/// with the missed-turn warning shown while the count is below GameModel.AUTO_PLAY_LIMIT. A
		/// real play switches click logging off, clears the unthrowable card and removes
		/// missed-turn notices.
		/// </summary>
		public void OnPlayerPlay(PlayResponse response)
		{
			if (response.isMelded) {
				gameModel.StateMachine.HandleEvent (FsmEvent.SERVER_MELD_PLAY_RESPONSE, response);
			}
			if (gameModel.isAutoPlayed) {
				gameModel.StateMachine.HandleEvent(FsmEvent.SERVER_AUTO_PLAY_RESPONSE_FOR_ME, response);
				if (gameModel.autoPlayCount < GameModel.AUTO_PLAY_LIMIT) {
					notificationManager.ShowNotification ("Missed Last Turn! If you don't play 3 times in a row, you will be kicked out from table and lost your wager.", Notification.defaultTimeout, Notification.NotificationId.MissedTurn);
					if (!gameModel.shouldLogClicks) {
						gameModel.shouldLogClicks = true;
						logger.I ("Click logs are enabled.");
					}
				}
			} else {
				if (gameModel.shouldLogClicks) {
					gameModel.shouldLogClicks = false;
					logger.I ("Click logs are disabled.");
				}
				gameModel.unthrowable = null;
				notificationManager.RemoveNotificationsWithId (Notification.NotificationId.MissedTurn);
			}
		}

		/// <summary>
		/// When the opponent melds, input is locked for the default delay, unless the response is
		/// part of a batch, and the meld event starts the knock animation. This player's hand is
		/// then sent as a meld request, passing -1 where Play passes the thrown card's raw index. A
		/// normal opponent play is stored for replay once the turn changes.
		/// </summary>
		public void OnOpponentPlay(PlayResponse response)
		{
			if (response.isMelded) {
				if (!response.inBatch) {
					ReleaseSelectedCardAndDisableAllCards();
				}
				gameModel.StateMachine.HandleEvent (FsmEvent.SERVER_MELD_PLAY_RESPONSE, response);

				//Send melding cards
				PlayRequest request = new PlayRequest ();
				request.userHand = view.Hand.GetUserHandDataForMeld (-1);
				request.turnId = gameModel.turnInfo.turnId;
				request.isMeld = true;
				networkService.Send (request);
			} else {
				gameModel.StateMachine.HandleEvent (FsmEvent.SERVER_AWAITING_TURN_CHANGE, response);
			}
		}

		/// <summary>
		/// Clears the Gin card and recalculates sets before routing the turn. A response counts as
		/// a second turn only in PLAY_TIME; any other second-turn state falls through to the play
		/// events. The first-turn events also carry !inBatch so dealing can be skipped during a
		/// replay.
		/// </summary>
		public void OnTurnChange (TurnChangeResponse response)
		{
			gameModel.cardForGin = null;
			view.UpdateStackCount (response.desktop.stackCount);

			gameModel.audioParamTurnStartSetCount = view.Hand.CardSorter.GetSetCount ();
			gameModel.audioParamWheeSoundPlayedInCurrentTurn = false;

			view.Hand.CheckForSets ();
			view.Hand.SetDeadwoodAndCardHighlights ();

			bool isMyTurn = response.turnInfo.currentPlayerId == userModel.user.uid;
			if (response.isFirstTurn ()) {
				if (isMyTurn) {
					gameModel.StateMachine.HandleEvent (FsmEvent.SERVER_TURN_CHANGE_ME_FIRST_TURN, !response.inBatch);
				} else {
					gameModel.StateMachine.HandleEvent(FsmEvent.SERVER_TURN_CHANGE_OPPONENT_FIRST_TURN, !response.inBatch);
				}
			} else if (response.isSecondTurn () && response.turnInfo.TurnState == TurnInfo.State.PLAY_TIME) {
				if (isMyTurn) {
					gameModel.StateMachine.HandleEvent (FsmEvent.SERVER_TURN_CHANGE_ME_SECOND_TURN);
				} else {
					gameModel.StateMachine.HandleEvent (FsmEvent.SERVER_TURN_CHANGE_OPPONENT_SECOND_TURN);
				}
			} else {
				if (isMyTurn) {
					gameModel.StateMachine.HandleEvent (FsmEvent.SERVER_TURN_CHANGE_ME_PLAY);
				} else {
					gameModel.StateMachine.HandleEvent(FsmEvent.SERVER_TURN_CHANGE_OPPONENT_PLAY);
				}
			}

			if (isMyTurn)
			{
				notificationManager.RemoveNotificationsWithId(Notification.NotificationId.NotYourTurn);
			}
			else
			{
				notificationManager.RemoveNotificationsWithId(Notification.NotificationId.AlreadyPicked);
				notificationManager.RemoveNotificationsWithId(Notification.NotificationId.YourTurn);
			}

			// The timer starts on its own coroutine so the turn's view updates are not delayed.
			coroutineRunner.startCoroutine (TimerTurn (response));

			// A quest message held back during this player's turn is shown now, once the turn
			// belongs to the opponent.
			if (questEventNotificationMessage != null && !isMyTurn)
			{
				notificationManager.ShowNotification (questEventNotificationMessage, Notification.defaultTimeout, Notification.NotificationId.QuestEvent);
				view.WheelPanelButton.AnimateQuestProgress ();
				questEventNotificationMessage = null;
			}

			// The chip offer takes priority, so the quest-conflict notice is not shown on the same
			// turn.
			bool showingChipNotification = CheckChipAmountForNextGame (response);
			if (!showingChipNotification)
			{
				CheckQuestProgressStatus (response);
			}
		}
		/// <summary>
		/// For this player's turn, it waits for the opponent's animation when live, then subtracts
		/// the whole seconds elapsed since the response arrived. Example: 30 remaining, received
		/// 2.7 seconds ago, gives 30 − 2 = 28. The opponent's timer uses the value as received.
		/// </summary>
		private IEnumerator TimerTurn (TurnChangeResponse turnChangeResponse)
		{
			bool isMyTurn = gameModel.IsMyTurn ();
			int remainingSeconds = turnChangeResponse.turnInfo.remainingSeconds;
			bool animate = !turnChangeResponse.inBatch;
			if (isMyTurn) {
				if (animate) {
					yield return new WaitForSeconds (OPPONENT_PLAY_ANIMATION_DELAY);
				}
				remainingSeconds -= (int)(DateTime.Now - turnChangeResponse.receiveTime).TotalSeconds;
			}

			view.Timer.Turn (isMyTurn, remainingSeconds, animate);
		}

		/// <summary>
		/// The countdown stops at once, and the view resets after a one-second delay.
		/// </summary>
		public void OnDeckFinish(DeckFinishResponse response)
		{
			CoroutineChain.StartChain (coroutineRunner)
				.Delay (1.0f)
				.Add (view.Reset)
				.Start ();
			view.Timer.EndCountdown();
		}

		/// <summary>
		/// Only player joins count. A friend or a non-progressable rival greys the wheel button. If
		/// no quest applies, the notification is hidden. Because a null quest hides it above, the
		/// refresh block below only runs with a non-null quest.
		/// </summary>
		public void OnUserJoin (UserJoinedResponse response)
		{
			if (response.player.IsPlayer) {
				view.HUD.opponentPlayerView.UpdateOpponent (true);
				view.HideChallengeTabs();

				User opponent = gameModel.Opponent;

				if (opponent != null && view.WheelPanelButton.gameObject.activeInHierarchy) {
					if (userModel.GetFriendWithUserId (opponent.uid) != null) {
						view.WheelPopupNotification.transform.SetParent (view.HUD.uiComponents.transform, false);
						SetWheelPopupNotificationActive (false);
						notificationManager.ShowNotification("Oops...\nUnfortunately Lucky Spin events could not progress against friend.", Notification.defaultTimeout, Notification.NotificationId.QuestEvent);
						view.WheelPanelButton.SetGray("Oops...\nUnfortunately Lucky Spin events could not progress against friend.");
					} else if (gameModel.questEventResponse != null && !gameModel.questEventResponse.CanProgressAgainstUser (opponent.uid)) {
						view.WheelPopupNotification.transform.SetParent (view.HUD.uiComponents.transform, false);
						SetWheelPopupNotificationActive (false);
						notificationManager.ShowNotification("Oops...\nUnfortunately Lucky Spin events could not progress against this rival.", Notification.defaultTimeout, Notification.NotificationId.QuestEvent);
						view.WheelPanelButton.SetGray("Oops...\nUnfortunately Lucky Spin events could not progress against this rival.");
					}
				}

				long opponentUid = opponent == null ? 0 : opponent.uid;
				Quest notificationQuest = gameModel.questEventResponse == null ? null : gameModel.questEventResponse.GetNotificationQuest (opponentUid, gameModel.TableInfo.gameType, gameModel.TableInfo.bet, gameModel.safeChips);
				if (notificationQuest == null) {
					view.WheelPopupNotification.transform.SetParent (view.HUD.uiComponents.transform, false);
					SetWheelPopupNotificationActive (false);
				}

				if (view.WheelPopupNotification.gameObject.activeInHierarchy) {
					string questEventDescription = gameModel.questInfoResponse == null ? null : gameModel.questInfoResponse.GetQuestInfoWithId (notificationQuest.missionId);
					Sprite questSprite = view.WheelPanel.GetComponent<WheelOfFortuneIcons> ().GetSprite (notificationQuest.missionId, notificationQuest.missionData);
					view.WheelPopupNotification.SetQuest (notificationQuest.GetFormattedMissionText (), questSprite, questEventDescription);
				}
			}
		}

		/// <summary>
		/// Tournament tables keep the opponent panel. The quest is looked up again with uid 0 as if
		/// there were no opponent, and shown above the start popup when one applies.
		/// </summary>
		public void OnUserLeave (UserLeftResponse response)
		{
			if (response.player.IsPlayer) {
				if (!gameModel.IsTournamentTable) {
					view.HUD.opponentPlayerView.Reset ();
				}
				view.WheelPanelButton.Reset ();

				notificationManager.RemoveNotificationsWithId (Notification.NotificationId.QuestEvent);
				Quest notificationQuest = gameModel.questEventResponse == null ? null : gameModel.questEventResponse.GetNotificationQuest (0, gameModel.TableInfo.gameType, gameModel.TableInfo.bet, gameModel.safeChips);
				if (isGameStartPopupPresented && ShouldShowWheelButton () && notificationQuest != null) {
					string questEventDescription = gameModel.questInfoResponse == null ? null : gameModel.questInfoResponse.GetQuestInfoWithId (notificationQuest.missionId);
					Sprite questSprite = view.WheelPanel.GetComponent<WheelOfFortuneIcons> ().GetSprite (notificationQuest.missionId, notificationQuest.missionData);
					view.WheelPopupNotification.SetQuest (notificationQuest.GetFormattedMissionText (), questSprite, questEventDescription);
					SetWheelPopupNotificationActive (true);
					view.WheelPopupNotification.transform.SetParent (TopCanvas, false);
				}
			}
		}

		/// <summary>
		/// Closes score, timer and menu views before deciding how to present the result.
		/// </summary>
		public void OnEndGame(EndGameResponse response)
		{
			view.HUD.scorePopup.ClearScoreBoard();
			view.Timer.EndCountdown();
			view.HUD.menuPopup.CloseViews();

			SceneMeta.Type currentScene = GinCamera.GetTopScene();

			// A winner gets twice the bet, less twice AmountToSafeChips unless winSafe is set.
			// Example: bet 100, safe amount 10, winSafe false gives 200 − 20 = 180. A loser gets
			// 0.
			long coinDelta = 0;
			if (response.winner == userModel.UserId) {
				coinDelta = gameModel.TableInfo.bet * 2;
				if (!response.winSafe) {
					coinDelta -= gameModel.TableInfo.AmountToSafeChips * 2;
				}
			}
			// We must unload/reset BackgroundCanvas/StarterView
			if (currentScene.IsBuyCoins() || currentScene.IsInbox() || currentScene.IsChest()) {
				GinCamera.UnloadTopScene ();
			}
			retainedCoinAnimation = () => {
				view.HUD.profileView.UpdateProfile (coinDelta, true);
				retainedCoinAnimation = null;
			};

			// The state machine gets the event only in the game scene; from the inbox or chest
			// scenes, only the popup decision below runs.
			endGameResponse = response;
			if (currentScene.IsGame())
			{
				gameModel.StateMachine.HandleEvent(FsmEvent.SERVER_END_GAME, response);
			}
			if (currentScene.IsGame() || currentScene.IsInbox() || currentScene.IsChest()) {
				// The popup is shown now when there is no round result, the response is a replay,
				// no next game is scheduled and the game did not end on score, or a popup is owed
				// from a pause. Otherwise HandleEndRound carries the result into the meld scene.
				if (gameModel.roundFinishResponse == null || response.inBatch || (response.nextGameTime < 0 && !gameModel.GameEndedWithScore()) ||
					(shouldShowGameEndPopup && !didShowGameEndPopup)) {
					ShowGameEndPopup ();
				}
			}
			questEventResponse = gameModel.questEventResponse;
		}

		/// <summary>
		/// Does nothing without an end-game result. It ends any knock animation, forces
		/// WAITING_GAME_START and marks the popup as shown. Tournaments change scene; other tables
		/// dispatch the popup signal. View and model are then reset.
		/// </summary>
		private void ShowGameEndPopup ()
		{
			if (gameModel.endGameResponse == null) {
				return;
			}
			if (knockInProgress) {
				knockInProgress = false;
				view.RecoverFromKnock ();
			}
			gameModel.StateMachine.State = FsmState.WAITING_GAME_START;
			shouldShowGameEndPopup = false;
			didShowGameEndPopup = true;
			if (gameModel.IsTournamentTable) {
				SetWinTournamentPopupVars ();
				TournamentSceneManager.ChangeSceneToTournament ();
			} else {
				displayGameEndPopupSignal.Dispatch ();
			}
			view.Reset ();
			gameModel.Reset ();
			notificationManager.RemoveNotificationsWithId (Notification.NotificationId.RoundFinishOnPause);
			if (gameModel.endGameResponse.winSafe){
				gameModel.safeChips = 0;
			}
		}

		/// <summary>
		/// The winner is compared with the uid as a string. IsOpponentLeft is true when the game
		/// ended without any round result.
		/// </summary>
		private void SetWinTournamentPopupVars ()
		{
			bool hasWon = gameModel.endGameResponse.winner.Equals (userModel.user.uid.ToString ());
			gameModel.LastTournamentGameResult = hasWon ? GameEndType.WON_GAME_TOURNAMENT_SCENE : GameEndType.LOST_GAME_TOURNAMENT_SCENE;
			gameModel.IsOpponentLeft = gameModel.roundFinishResponse == null;
		}

		/// <summary>
		/// Adds the round scores, fires SERVER_END_ROUND (KNOCK_ANIMATION_STARTED →
		/// WAITING_KNOCK_ANIMATION, or WAITING_ROUND_FINISH → MELD_START), and schedules the
		/// paused-round notice check.
		/// </summary>
		public void OnRoundFinish (RoundFinishResponse response)
		{
			view.HUD.scorePopup.AddScore (response.roundResult.scores.scores);
			gameModel.StateMachine.HandleEvent (FsmEvent.SERVER_END_ROUND);
			StartCoroutine (DelayedRoundFinishOnPauseNotification (response));
		}

		/// <summary>
		/// Two seconds later it works out how long remains until the next round. Example: nextRound
		/// 15 and received 2.1 seconds earlier gives about 12.9, shown for 12 seconds. The notice
		/// appears only if a popup is owed, time remains and the game has not ended. A batched
		/// round that ended the game by score, with no end-game result, goes straight to the lobby.
		/// </summary>
		private IEnumerator DelayedRoundFinishOnPauseNotification (RoundFinishResponse response)
		{
			yield return new WaitForSeconds (2f);
			double displayDuration = (response.receiveTime.AddSeconds (response.nextRound) - DateTime.Now).TotalSeconds;
			if (shouldShowGameEndPopup && !didShowGameEndPopup && displayDuration > 0 &&
			    gameModel.endGameResponse == null && !gameModel.GameEndedWithScore ()) {
				gameModel.StateMachine.State = FsmState.WAITING_GAME_START;
				shouldShowGameEndPopup = false;
				didShowGameEndPopup = true;
				view.Reset ();
				notificationManager.ShowNotification ("Preparing next round... Please wait", (int)displayDuration, Notification.NotificationId.RoundFinishOnPause);
			} else if (response.inBatch && gameModel.GameEndedWithScore () && gameModel.endGameResponse == null) {
				ResetAndSwitchToLobbyScreen(false, true);
			}
		}

		/// <summary>
		/// Runs only while the coin flyer is active. The profile count update and timeBonusView
		/// callback are attached to the flyer's finish event before the animation starts.
		/// </summary>
		public void OnTimeBonusRequest (TimeBonusResponse response)
		{
			FlyerController flyerController = view.HUD.coinFlyerController;
			if (flyerController.isActiveAndEnabled) {
				flyerController.OnFinish += () =>
				{
					view.HUD.profileView.UpdateProfileWithCountAnimation(response.addedChips, true);
					view.HUD.timeBonusView.FlyerAnimationFinished();
				};
				flyerController.StartAnimation ();
			}
		}

		/// <summary>
		/// For the opponent, a win-streak change posts the chat lines only when no game-start popup
		/// is active. For this user, the profile refreshes unless the caller asked to defer it.
		/// </summary>
		public void OnUserInfoChange(UserInfoChangeResponse response, bool shouldNotInstantUpdate)
		{
			User user = response.user;
			if (gameModel.Opponent != null && user.uid.Equals (gameModel.Opponent.uid)) {
				bool hasWinStreakChanged = response.IsWinStreak;
				if (hasWinStreakChanged && popupManager.GetActiveGameStartPopup() == null){
					Timing.RunCoroutine(ShowWinStreakRecoveredIfNecessary());	
				}
				view.HUD.opponentPlayerView.UpdateOpponent(hasWinStreakChanged);
			} else if (userModel.user.uid == user.uid && !shouldNotInstantUpdate) {
				view.HUD.profileView.SetUserInfo (user);
			}
		}

		private void OnChestOpen(ChestOpenResponse response)
		{
			view.OpenChest (response);
		}

		/// <summary>
		/// Opens the challenge tabs with invitable users and friends. The first private table also
		/// shows a 20-second tip, and the PlayerPrefs flag stops it from appearing again.
		/// </summary>
		public void OnInvitableUserListSignal (InvitableUserListResponse invitableUserListResponse)
		{
			this.view.OpenChallengeTabs (invitableUserListResponse.users, GetFilteredAndSortedFriends (), gameModel.TableInfo.isPrivate);

			if (PlayerPrefsUtil.GetBool(FIRST_PRIVATE_TABLE, true) && gameModel.TableInfo.isPrivate) {
				Notification notification = new Notification {
					id = Notification.NotificationId.SamTip,
					message = "CONGRATULATIONS!\nYou created your own private table with custom settings to challenge your friends, or any player of your choice! Let's select anyone you want to challenge...",
					timeout = 20,
					audioClipName = "PWF open first time",
				};

				notificationManager.ShowNotification(notification);
				PlayerPrefsUtil.SetBool (FIRST_PRIVATE_TABLE, false);
			}
		}

		public void OnIncomingFriendshipSignal (IncomingFriendshipResponse incomingFriendshipResponse)
		{
			view.HUD.PlayReceivedFriendshipAnimation ();
			StartCoroutine (ShowIncomingFriendshipWithDelay (incomingFriendshipResponse));
		}

		/// <summary>
		/// The 2.2 second wait gives the HUD friendship animation time to play before the card
		/// appears.
		/// </summary>
		private IEnumerator ShowIncomingFriendshipWithDelay (IncomingFriendshipResponse incomingFriendshipResponse)
		{
			yield return new WaitForSeconds (2.2f);
			FriendshipNotificationModel friendModel = new FriendshipNotificationModel (FriendshipNotificationView.ViewType.IncomingFriendship, incomingFriendshipResponse.user, false);
			ShowFriendNotification (friendModel);
		}

		public void OnSentFriendshipSignal (SentFriendshipResponse sentFriendshipResponse)
		{
			FriendshipNotificationModel friendModel;
			friendModel = new FriendshipNotificationModel (FriendshipNotificationView.ViewType.SentFriendshipResponse, sentFriendshipResponse.user, sentFriendshipResponse.accepted);
			ShowFriendNotification (friendModel);
		}

		/// <summary>
		/// Searches the top canvas, including inactive children. If the view is missing, it logs an
		/// error and shows nothing.
		/// </summary>
		private void ShowFriendNotification (FriendshipNotificationModel friendModel)
		{
			FriendshipNotificationView notificationView = TopCanvas.GetComponentInChildren<FriendshipNotificationView> (true);
			if (notificationView == null) {
				logger.E ("Could not find friendship notification view!");
				return;
			}
			notificationView.ShowNotification (friendModel);
		}

		public void OnQuestEventCompleteSignal ()
		{
			if (gameModel.questEventResponse != null && gameModel.questEventResponse.isSuccess ()) {
				view.WheelPanelButton.SetQuestComplete (gameModel.questEventResponse.CompleteFreeSpinQuestCount, gameModel.questEventResponse.CompleteBoostSpinQuestCount, true);
			}
		}

		/// <summary>
		/// WEB users are skipped on gin-only tables. Sorting puts online friends first, then those
		/// not at a table (false sorts before true), then the highest chips. Example: an online
		/// friend at a table ranks below an online idle friend but above any offline friend.
		/// </summary>
		private List<ChallengeUser> GetFilteredAndSortedFriends ()
		{
			long amount = gameModel.TableInfo.bet;
			bool isOnlyGin = gameModel.TableInfo.isOnlyGin;
			List<ChallengeUser> result = new List<ChallengeUser> ();
			for (int i = 0, len = userModel.friends.Count; i < len; i++) {
				Friend friend = userModel.friends [i];
				if (isOnlyGin && friend.userType == "WEB")
					continue;
				result.Add (new ChallengeUser (friend, amount));
			}
			result = result.OrderByDescending (x => x.online).ThenBy (x => x.isInTable).ThenByDescending (x => x.chips).ToList ();
			return result;
		}

		/// <summary>
		/// Fires once per game, in PLAY_TIME, when chips are below the bet and no campaign or
		/// tutorial is active. Example: bet 500 and 320 chips gives 180 needed, which picks the
		/// offered coin product. Returns true so the caller skips the quest notice.
		/// </summary>
		private bool CheckChipAmountForNextGame (TurnChangeResponse turnChangeResponse)
		{
			if (userModel.user.chips < gameModel.TableInfo.bet &&
			    turnChangeResponse.turnInfo.TurnState == TurnInfo.State.PLAY_TIME &&
			    !didShowChipOfferNotification && !campaignModel.IsThereAnyCampaign && !view.HowToPlayManager.IsTutorialActive) {
				didShowChipOfferNotification = true;
				long neededChipAmount = gameModel.TableInfo.bet - userModel.user.chips;
				ProxyProduct proxyProduct = productModel.GetProxyCoinProductWithNeededChipAmount (neededChipAmount);
				int productSortOrder = productModel.GetProxyCoinProductSortOrder (proxyProduct);
				ChipOfferNotificationView.ShowNotification (proxyProduct, productSortOrder);
				return true;
			}
			return false;
		}

		/// <summary>
		/// Shows the notice once per game, in round 1, on the opponent's play turn, when the stored
		/// quest response has already progressed against this non-friend rival and can still
		/// progress.
		/// </summary>
		private void CheckQuestProgressStatus (TurnChangeResponse turnChangeResponse)
		{
			User opponent = gameModel.Opponent;
			if (view.WheelPanelButton.gameObject.activeInHierarchy && !didShowQuestCannotProgressNotification && roundId == 1 &&
				turnChangeResponse.turnInfo.TurnState == TurnInfo.State.PLAY_TIME && turnChangeResponse.turnInfo.currentPlayerId != userModel.user.uid &&
				!view.HowToPlayManager.IsTutorialActive && opponent != null && questEventResponse != null && questEventResponse.DidProgressAgainstUser (opponent.uid) &&
				questEventResponse.CanProgressAgainstUser (opponent.uid) && userModel.GetFriendWithUserId (opponent.uid) == null) {
				didShowQuestCannotProgressNotification = true;
				notificationManager.ShowNotification ("You already started a challenge with this rival, so some of your other challenges will not progress when playing against them.", 10, Notification.NotificationId.QuestEvent);
			}
		}

		public void OnGameRestore ()
		{
			ReconnectGame ();
		}

		/// <summary>
		/// Shows the start popup for a starting table, clears popup and knock flags, then runs the
		/// same restore path as a reconnect.
		/// </summary>
		public void OnJoinTable ()
		{
			if (gameModel.TableInfo.IsStarting) {
				ShowGameStartPopup ();
			}
			shouldShowGameEndPopup = false;
			didShowGameEndPopup = false;
			didBlockKnockOnPause = false;
			view.HUD.opponentPlayerView.UpdateOpponent (true);
			ReconnectGame ();
			view.WheelPanelButton.Reset ();
		}

		/// <summary>
		/// Switches to the game screen from the lobby and clears scores. Everything below runs only
		/// for a reconnected game and only the game-scene part rebuilds the table. While the next
		/// round is being prepared, only a 30-second notice is shown instead of the timer and
		/// state.
		/// </summary>
		private void ReconnectGame ()
		{
			if (GinCamera.GetTopScene ().IsLobby ()) {
				GameScreenView.SetGameScreen (gameModel.TableInfo.isPrivate);
			}
			view.HUD.scorePopup.ClearScoreBoard();
			if (!gameModel.reconnectedGame) {
				return;
			}

			view.HUD.scorePopup.AddScore ();
			view.TableInfo.UpdateTableInfo ();
			view.Hand.ReleaseSelectedCard ();
			GiftSetTableVisibilitySignal.Dispatch(true);
			if (GinCamera.GetTopScene ().IsGame ()) {
				view.ShowWinStreakMeterOrScoreButton();
				view.Deck.StopDealing ();
				view.ResetCardListeners ();
				view.UpdateStackCount (gameModel.deck.stackCount);
				GroupButtonPressed ();
				if (knockInProgress) {
					view.RecoverFromKnock ();
				}
				if (gameModel.onGoingGameState != OnGoingGameState.PREPARING_NEXT_ROUND) {
					SetTimerOnReconnect ();
					SetStateOnReconnect ();
					view.StartShuffle (false);
				} else {
					notificationManager.ShowNotification ("Preparing next round... Please wait", 30, Notification.NotificationId.RoundFinishOnPause);
				}
			}
		}

		public void ShowGameStartPopup ()
		{
			logger.I ("Dispatching ShowGameStartPopup signal.");
			ShowGameStartPopupSignal.Dispatch ();
		}

		/// <summary>
		/// Rebuilding is needed when the hand has cards and either the deck count label differs
		/// from the model or the pile top differs from the model's first discarded card. An empty
		/// pile counts as a mismatch. An unparsable label reads as 0.
		/// </summary>
		private bool IsReinitializeNeededOnReconnect()
		{
			bool areHandCardsNullOrEmpty = view.Hand.cards [0] == null;
			int currentStackCount = 0;
			int.TryParse (view.Deck.stackCount.text, out currentStackCount);
			bool areStackCountsSame = currentStackCount == gameModel.deck.stackCount;
			LinkedList<Card> pile = view.Pile.pile;
			bool isPileMissMatched = pile.Count == 0 || pile.Last.Value.RawIndex != gameModel.deck.discardedCards [0];

			bool needPageReinitialize = !areHandCardsNullOrEmpty && (!areStackCountsSame || isPileMissMatched);
			return needPageReinitialize;
		}

		/// <summary>
		/// Goes to the lobby after login unless the user is already in a game or the tutorial is
		/// running.
		/// </summary>
		public void OnLoginSuccess(LoginType loginType, LoginResponse loginResponse) {
			if (loginResponse.isInGame || gameModel.isTutorialActive) {
				return;
			}
			GinCamera.SetScene (SceneMeta.Type.LOBBY);
		}

		/// <summary>
		/// Clears quest notices and closes the wheel panel so the tutorial starts without them.
		/// </summary>
		private void OnHowToPlayActivated ()
		{
			notificationManager.RemoveNotificationsWithId (Notification.NotificationId.QuestEvent);
			view.WheelPanel.CloseButtonPressed (true);
		}

		/// <summary>
		/// Auto-sort is applied right away only when it is switched on while a game is in progress.
		/// </summary>
		private void OnAutoSortSwitch(bool isOpen)
		{
			if (isOpen && gameModel.IsGameInProgress())
			{
				view.Hand.AutoSortCards();
			}
		}

		private void OnWinStreakDataUpdate()
		{
			view.ShowWinStreakMeterOrScoreButton();
		}

		/// <summary>
		/// Only reconnected games rebuild the wheel button from the quest response, without
		/// animating the completion counts.
		/// </summary>
		private void OnQuestEvent ()
		{
			if (gameModel.reconnectedGame) {
				view.WheelPanelButton.gameObject.SetActive (ShouldShowWheelButton ());
				if (view.WheelPanelButton.gameObject.activeInHierarchy) {
					view.WheelPanelButton.SetQuestComplete (gameModel.questEventResponse.CompleteFreeSpinQuestCount, gameModel.questEventResponse.CompleteBoostSpinQuestCount, false);
				}
			}
		}

		/// <summary>
		/// During this player's turn, the message is held until OnTurnChange hands the turn to the
		/// opponent; otherwise it is shown and the wheel button animates at once.
		/// </summary>
		private void OnShowQuestEventNotification (string notMessage)
		{
			if (gameModel.IsMyTurn ()) {
				questEventNotificationMessage = notMessage;
			} else {
				notificationManager.ShowNotification (notMessage, Notification.defaultTimeout, Notification.NotificationId.QuestEvent);
				view.WheelPanelButton.AnimateQuestProgress ();
			}
		}

		/// <summary>
		/// Restores shuffle, deck count, grouping, timer and state for a reconnected game, unless
		/// the server is preparing the next round.
		/// </summary>
		public void InitializeAfterReconnectionIfNecessary ()
		{
			if (gameModel.reconnectedGame && gameModel.onGoingGameState != OnGoingGameState.PREPARING_NEXT_ROUND) {
				view.StartShuffle (false); 
				view.UpdateStackCount (gameModel.deck.stackCount);
				GroupButtonPressed ();
				SetTimerOnReconnect ();
				SetStateOnReconnect ();
			}
		}

		/// <summary>
		/// The timer is always shown animated here, using the model's remaining seconds without
		/// subtracting any delay.
		/// </summary>
		private void SetTimerOnReconnect ()
		{
			view.Timer.SetVisibility (true);
			view.Timer.Turn (gameModel.turnInfo.currentPlayerId == userModel.user.uid, gameModel.turnInfo.remainingSeconds, true);
		}

		/// <summary>
		/// Sets GameState directly instead of firing an event, then calls the matching transition
		/// handler by hand so the view matches that state.
		/// </summary>
		private void SetStateOnReconnect ()
		{
			if (gameModel.onGoingGameState == OnGoingGameState.WAITING_MELD) {
				// No card should be duplicated if game server reconnects server for knocking
				// we need to set state to WAITING_ROUND_FINISH
				gameModel.GameState = FsmState.WAITING_ROUND_FINISH;
			} else if (gameModel.turnInfo.currentPlayerId == userModel.user.uid) {
				// Holding 11 cards means the pick is already done and only the throw is left, so
				// this check has to come before the FIRST_CARD_TAKE check.
				if (gameModel.userHand.Count == 11) {
					gameModel.GameState = FsmState.MY_TURN_THROW;
					HandlePlayerPickedCard ();
				} else if (gameModel.turnInfo.TurnState == TurnInfo.State.FIRST_CARD_TAKE) {
					gameModel.GameState = FsmState.MY_TURN_PASS;
					HandleMyTurnFirstCardTake ();
				} else {
					gameModel.GameState = FsmState.MY_TURN_PICK;
					HandleMyTurnPickState ();
				}
			} else {
				gameModel.GameState = FsmState.OPPONENT_TURN;
				HandleOpponentTurn ();
				view.HidePassButton ();
				view.Pile.StopWiggling ();
			}
		}

		/// <summary>
		/// Builds the throw request. For a meld, it locks input and sends the meld hand data,
		/// including the thrown card. LastPlayRequest is recorded before sending, with the
		/// unthrowable card's raw index or -1, so the timeout handlers can undo the local throw.
		/// CLIENT_THROW_CARD moves MY_TURN_THROW to WAITING_PLAY_RESPONSE.
		/// </summary>
		public void Play (Card cardThrown, int source, bool isMeld = false)
		{
			PlayRequest request = new PlayRequest ();
			request.from = source;
			request.cardId = cardThrown.RawIndex;
			
			if (isMeld) {
				ReleaseSelectedCardAndDisableAllCards();
				request.userHand = view.Hand.GetUserHandDataForMeld (cardThrown.RawIndex);
			} else {
				request.userHand = view.Hand.GetUserHandData ();
			}

			request.turnId = gameModel.turnInfo.turnId;
			request.isMeld = isMeld;

			gameModel.lastPlayRequest = new LastPlayRequest (cardThrown, request, gameModel.unthrowable == null? -1 : gameModel.unthrowable.RawIndex);

			networkService.Send (request);

			gameModel.StateMachine.HandleEvent (FsmEvent.CLIENT_THROW_CARD);
		}

		/// <summary>
		/// The card and source are not used; only CLIENT_PICK_CARD is fired, which has transitions
		/// from MY_TURN_PASS and MY_TURN_PICK.
		/// </summary>
		public void PickCard (Card card, int source)
		{
			gameModel.StateMachine.HandleEvent (FsmEvent.CLIENT_PICK_CARD);
		}

		public void Pass ()
		{
			gameModel.StateMachine.HandleEvent (FsmEvent.CLIENT_PASS_BUTTON_CLICKED);
		}

		/// <summary>
		/// The deal-finished event moves SHUFFLE_AND_DEAL to MY_TURN_PASS, or keeps OPPONENT_TURN.
		/// The timer is shown afterwards.
		/// </summary>
		public void OnShuffleAndCardDealAnimationsFinished ()
		{
			gameModel.StateMachine.HandleEvent (FsmEvent.CLIENT_CARD_DEAL_FINISHED);
			view.Timer.SetVisibility (true);
		}

		public FsmState getGameState ()
		{
			return gameModel.GameState;
		}

		/// <summary>
		/// Start state GAME_START. A turn change leads to dealing (this player first) or
		/// OPPONENT_TURN. Dealing leads to MY_TURN_PASS; pass leads to WAITING_PASS_RESPONSE; pick
		/// leads to MY_TURN_THROW; throw leads to WAITING_PLAY_RESPONSE; an opponent turn change
		/// returns to OPPONENT_TURN. A meld response starts the knock animation, and meld timeouts
		/// return to WAITING_GAME_START.
		/// </summary>
		private void setupFsm ()
		{
			FiniteStateMachine<FsmState, FsmEvent> fsm = gameModel.StateMachine;
			fsm.logger = logger;
			fsm.Initialize (FsmState.GAME_START);
			fsm.AddTransition<bool> (FsmState.GAME_START, FsmEvent.SERVER_TURN_CHANGE_ME_FIRST_TURN, FsmState.SHUFFLE_AND_DEAL, StartShuffleAnimation);
			fsm.AddTransition<bool> (FsmState.GAME_START, FsmEvent.SERVER_TURN_CHANGE_OPPONENT_FIRST_TURN, FsmState.OPPONENT_TURN, StartShuffleAnimation);
			fsm.AddTransition (FsmState.OPPONENT_TURN, FsmEvent.CLIENT_CARD_DEAL_FINISHED, FsmState.OPPONENT_TURN, HandleOpponentTurn);
			fsm.AddTransition (FsmState.SHUFFLE_AND_DEAL, FsmEvent.CLIENT_CARD_DEAL_FINISHED, FsmState.MY_TURN_PASS, HandleMyTurnFirstCardTake);
			fsm.AddTransition (FsmState.MY_TURN_PASS, FsmEvent.CLIENT_PASS_BUTTON_CLICKED, FsmState.WAITING_PASS_RESPONSE, HandlePassButtonClick);
			fsm.AddTransition (FsmState.MY_TURN_PASS, FsmEvent.CLIENT_PICK_CARD, FsmState.MY_TURN_THROW, HandlePickCardOnPassState);
			fsm.AddTransition<bool> (FsmState.MY_TURN_PASS, FsmEvent.SERVER_PASS_RESPONSE_FOR_ME, FsmState.WAITING_PASS_RESPONSE, HandlePassTimeout);
			fsm.AddTransition<PlayResponse> (FsmState.MY_TURN_PICK, FsmEvent.SERVER_AUTO_PLAY_RESPONSE_FOR_ME, FsmState.WAITING_PLAY_RESPONSE, HandleThrowTimeout);
			// A repeated pass response while already waiting keeps the state and runs no handler.
			fsm.AddTransition (FsmState.WAITING_PASS_RESPONSE, FsmEvent.SERVER_PASS_RESPONSE_FOR_ME, FsmState.WAITING_PASS_RESPONSE, null);
			fsm.AddTransition (FsmState.WAITING_PASS_RESPONSE, FsmEvent.SERVER_TURN_CHANGE_OPPONENT_SECOND_TURN, FsmState.OPPONENT_TURN, HandleOpponentTurn);
			fsm.AddTransition (FsmState.WAITING_PASS_RESPONSE, FsmEvent.SERVER_TURN_CHANGE_OPPONENT_PLAY, FsmState.OPPONENT_TURN, HandleOpponentTurn);
			fsm.AddTransition (FsmState.OPPONENT_TURN, FsmEvent.SERVER_TURN_CHANGE_ME_SECOND_TURN, FsmState.MY_TURN_PASS, HandleMyTurnFirstCardTake);
			fsm.AddTransition<PlayResponse> (FsmState.OPPONENT_TURN, FsmEvent.SERVER_AWAITING_TURN_CHANGE, FsmState.WAITING_TURN_CHANGE, HandleOpponentPlay);
			fsm.AddTransition (FsmState.OPPONENT_TURN, FsmEvent.SERVER_TURN_CHANGE_ME_PLAY, FsmState.MY_TURN_PICK, HandleOpponentPassMyPick);
			fsm.AddTransition (FsmState.WAITING_TURN_CHANGE, FsmEvent.SERVER_TURN_CHANGE_ME_PLAY, FsmState.MY_TURN_PICK, HandleMyTurnPickState);
			fsm.AddTransition (FsmState.MY_TURN_PICK, FsmEvent.CLIENT_PICK_CARD, FsmState.MY_TURN_THROW, HandlePlayerPickedCard);
			fsm.AddTransition (FsmState.MY_TURN_THROW, FsmEvent.CLIENT_THROW_CARD, FsmState.WAITING_PLAY_RESPONSE, HandleThrowCard);
			fsm.AddTransition<bool> (FsmState.MY_TURN_THROW, FsmEvent.SERVER_PASS_RESPONSE_FOR_ME, FsmState.WAITING_TURN_CHANGE_FOR_OPPONENT, HandlePassTimeout);
			fsm.AddTransition (FsmState.MY_TURN_THROW, FsmEvent.SERVER_TURN_CHANGE_OPPONENT_SECOND_TURN, FsmState.OPPONENT_TURN, HandleOpponentTurn);
			fsm.AddTransition<PlayResponse> (FsmState.MY_TURN_THROW, FsmEvent.SERVER_AUTO_PLAY_RESPONSE_FOR_ME, FsmState.WAITING_TURN_CHANGE_FOR_OPPONENT, HandleThrowTimeout);
			fsm.AddTransition (FsmState.MY_TURN_THROW, FsmEvent.SERVER_TURN_CHANGE_OPPONENT_PLAY, FsmState.OPPONENT_TURN, HandleOpponentTurn);
			fsm.AddTransition (FsmState.WAITING_PLAY_RESPONSE, FsmEvent.SERVER_TURN_CHANGE_OPPONENT_PLAY, FsmState.OPPONENT_TURN, HandleOpponentTurn);
			fsm.AddTransition (FsmState.WAITING_PLAY_RESPONSE, FsmEvent.SERVER_TURN_CHANGE_OPPONENT_SECOND_TURN, FsmState.OPPONENT_TURN, HandleOpponentTurn);
			fsm.AddTransition<bool> (FsmState.WAITING_PLAY_RESPONSE, FsmEvent.SERVER_PASS_RESPONSE_FOR_ME, FsmState.WAITING_PLAY_RESPONSE, HandlePassResponseWhileWaitingPlayResponse);
			fsm.AddTransition<PlayResponse> (FsmState.WAITING_PLAY_RESPONSE, FsmEvent.SERVER_AUTO_PLAY_RESPONSE_FOR_ME, FsmState.WAITING_PLAY_RESPONSE, HandleThrowTimeoutWhileWaitingResponse);
			fsm.AddTransition (FsmState.WAITING_TURN_CHANGE_FOR_OPPONENT, FsmEvent.SERVER_TURN_CHANGE_OPPONENT_PLAY, FsmState.OPPONENT_TURN, HandleOpponentTurn);
			fsm.AddTransition (FsmState.WAITING_TURN_CHANGE_FOR_OPPONENT, FsmEvent.SERVER_TURN_CHANGE_OPPONENT_SECOND_TURN, FsmState.OPPONENT_TURN, HandleOpponentTurn);
			fsm.AddTransition<PlayResponse> (FsmState.OPPONENT_TURN, FsmEvent.SERVER_MELD_PLAY_RESPONSE, FsmState.KNOCK_ANIMATION_STARTED, StartKnockAnimation);
			fsm.AddTransition<PlayResponse> (FsmState.WAITING_PLAY_RESPONSE, FsmEvent.SERVER_MELD_PLAY_RESPONSE, FsmState.KNOCK_ANIMATION_STARTED, StartKnockAnimation);
			// The knock end and the server's round end can arrive in either order. The first moves
			// to a waiting state, and the second reaches MELD_START through HandleEndRound.
			fsm.AddTransition (FsmState.KNOCK_ANIMATION_STARTED, FsmEvent.CLIENT_KNOCK_FINISHED, FsmState.WAITING_ROUND_FINISH);
			fsm.AddTransition (FsmState.KNOCK_ANIMATION_STARTED, FsmEvent.SERVER_END_ROUND, FsmState.WAITING_KNOCK_ANIMATION);
			fsm.AddTransition (FsmState.WAITING_KNOCK_ANIMATION, FsmEvent.CLIENT_KNOCK_FINISHED, FsmState.MELD_START, HandleEndRound);
			fsm.AddTransition (FsmState.WAITING_ROUND_FINISH, FsmEvent.SERVER_END_ROUND, FsmState.MELD_START, HandleEndRound);
			fsm.AddTransition (FsmState.WAITING_PLAY_RESPONSE, FsmEvent.APP_MELD_TIME_OUT, FsmState.WAITING_GAME_START, HandleTimeOut);
			fsm.AddTransition (FsmState.OPPONENT_TURN, FsmEvent.APP_MELD_TIME_OUT, FsmState.WAITING_GAME_START, HandleTimeOut);
			fsm.AddTransition (FsmState.WAITING_KNOCK_ANIMATION, FsmEvent.APP_MELD_TIME_OUT, FsmState.WAITING_GAME_START, HandleTimeOut);
			fsm.AddTransition (FsmState.WAITING_ROUND_FINISH, FsmEvent.APP_MELD_TIME_OUT, FsmState.WAITING_GAME_START, HandleTimeOut);
		}

		private void HandleThrowCard ()
		{
			view.DisableDeckAndPile ();
		}

		/// <summary>
		/// A replayed meld skips the animation: it marks the knock as skipped, owes the end popup
		/// and jumps to WAITING_GAME_START. A live meld plays the knock from the knocker's side and
		/// stops the countdown. The gift set is hidden in both cases.
		/// </summary>
		private void StartKnockAnimation (PlayResponse playResponse)
		{
			if (playResponse.inBatch) {
				didBlockKnockOnPause = true;
				shouldShowGameEndPopup = true;
				gameModel.StateMachine.State = FsmState.WAITING_GAME_START;
			} else {
				knockInProgress = true;
				if (playResponse.uid.Equals (userModel.user.uid)) {
					view.OnPlayerKnock (playResponse, KnockAnimationFinished);
				} else {
					view.OnOpponentKnock (playResponse, KnockAnimationFinished);
				}
				view.Timer.EndCountdown ();
			}
			GiftSetTableVisibilitySignal.Dispatch(false);
		}

		/// <summary>
		/// Clears the flag before firing the event, so handlers triggered by the event see no knock
		/// in progress.
		/// </summary>
		private void KnockAnimationFinished ()
		{
			knockInProgress = false;
			gameModel.StateMachine.HandleEvent (FsmEvent.CLIENT_KNOCK_FINISHED);
		}

		/// <summary>
		/// Animation is forced off while the meld scene is on top. Without animation, the hand and
		/// pile are shown directly instead of the shuffle object.
		/// </summary>
		private void StartShuffleAnimation (bool animate = true)
		{
			if (GinCamera.GetTopScene ().IsMeld ()) {
				animate = false;
			}
			view.HidePassButton ();
			if (animate) {
				view.Shuffle.SetActive (true);
			} else {
				view.Hand.gameObject.SetActive (true);
				view.Pile.gameObject.SetActive (true);
			}
			view.StartShuffle (animate);
		}

		/// <summary>
		/// Waits 0 seconds on turn 1 and the opponent animation delay otherwise.
		/// didReceivePassTimeout is read when the delay ends, so a timeout during the wait stops
		/// the pass button from appearing. The deck is darkened and disabled, leaving the pile or
		/// Pass as the only choices.
		/// </summary>
		private void HandleMyTurnFirstCardTake ()
		{
			CoroutineChain processChain = CoroutineChain.StartChain (coroutineRunner);
			float turnChangeToMyTurn = gameModel.turnInfo.turnId == 1 ? 0 : OPPONENT_PLAY_ANIMATION_DELAY;
			processChain.
				Delay (turnChangeToMyTurn).
				Add (() => {
					if (!didReceivePassTimeout) {
						audioManager.PlaySfx ("Display Pass Button", true);
						view.ShowPassButton ();
						view.Deck.Darken (true);
						view.Deck.Disable ();
						view.Pile.Enable ();
						view.Pile.StartWiggling ();
						myPickTurnStartedSignal.Dispatch ();
					}
				}).
				Start ();
		}

		/// <summary>
		/// Marks the pass as chosen before the request goes out, so the server's later pass
		/// response is not reported as a missed turn.
		/// </summary>
		private void HandlePassButtonClick ()
		{
			didSendPassRequest = true;
			view.HidePassButton ();
			view.Deck.Darken (false);
			view.DisableDeckAndPile ();
			view.Pile.StopWiggling ();
			passRequestSignal.Dispatch (gameModel.turnInfo.turnId);
			myPickTurnEndedSignal.Dispatch (false);
		}

		private void HandlePickCardOnPassState ()
		{
			view.HidePassButton ();
			view.Deck.Darken (false);
			myPickTurnEndedSignal.Dispatch (false);
		}

		/// <summary>
		/// An opponent play during dealing ends the deal and shows the table without animation. The
		/// response is kept for HandleMyTurnPickState.
		/// </summary>
		private void HandleOpponentPlay(PlayResponse response)
		{
			if (view.Deck.IsDealing) {
				view.Deck.StopDealing ();
				view.Hand.ResetHand ();
				view.StartShuffle (false);
			}
			opponentPlayResponse = response;
		}

		/// <summary>
		/// Ends any deal in progress and clears the unthrowable and picked-from-deck cards. On turn
		/// 3, if the pile top is still gameModel.firstCard, that card is disabled. The stored
		/// opponent play is then replayed and cleared.
		/// </summary>
		private void HandleMyTurnPickState ()
		{
			if (view.Deck.IsDealing) {
				view.Deck.StopDealing ();
				view.Deck.Reset ();
				view.OnShuffleEnd (false);
			}
			gameModel.unthrowable = null;
			gameModel.pickedCardFromDeck = null;

			if (gameModel.turnInfo.turnId == 3 &&
				gameModel.turnInfo.currentPlayerId.Equals (userModel.user.uid)
				&& gameModel.deck.discardedCards [0] == gameModel.firstCard) {
				view.Pile.DisableAndDarkenTopCard ();
			}
			view.OpponentPlay (opponentPlayResponse);
			opponentPlayResponse = null;
		}

		/// <summary>
		/// Enables the deck and pile with the current top discard and applies the same turn-3 rule
		/// on firstCard as HandleMyTurnPickState.
		/// </summary>
		private void HandleOpponentPassMyPick ()
		{
			view.EnableDeckAndPile (gameModel.deck.discardedCards [0]);
			gameModel.unthrowable = null;
			gameModel.pickedCardFromDeck = null;

			if (gameModel.turnInfo.turnId == 3 &&
				gameModel.turnInfo.currentPlayerId.Equals (userModel.user.uid)
				&& gameModel.deck.discardedCards [0] == gameModel.firstCard) {
				view.Pile.DisableAndDarkenTopCard ();
			}
		}

		public void OpponentPlayAnimationFinished()
		{
			myPickTurnStartedSignal.Dispatch();
		}
		
		public void RivalPassedAnimationFinished()
		{
			myPickTurnStartedSignal.Dispatch();
		}

		/// <summary>
		/// After a pass timeout, it locks input, hides the pass controls and disables sorting for 4
		/// seconds. The unthrowable card goes back to the pile: animated from the hand if it is
		/// there, otherwise the drag is stopped and it is added to the pile; without animation it
		/// is placed at once.
		/// </summary>
		public void HandlePassTimeout (bool animate = true)
		{
			didReceivePassTimeout = true;
			view.Hand.ReleaseSelectedCard ();
			view.DisableDeckAndPile ();
			view.HidePassButton ();
			view.Pile.StopWiggling ();
			view.Deck.Darken (false);

			DisableAndEnableSortButtons (4f);
			if (gameModel.unthrowable != null) {
				if (animate) {
					CoroutineChain chain = CoroutineChain.StartChain (coroutineRunner);
					if (view.Hand.ContainsCard (gameModel.unthrowable)) {
						chain.Add (view.Hand.ReturnCardToPile (gameModel.unthrowable, animate));
					} else {
						chain.Add (DisableDragCoroutine (gameModel.unthrowable));
						chain.Add (AddToPileCoroutine (gameModel.unthrowable));
					}
					chain.Start ();
				} else {
					view.Hand.ReturnCardToPileImmediate (gameModel.unthrowable);
				}
			}
			myPickTurnEndedSignal.Dispatch(true);
		}

		/// <summary>
		/// Undoes the turn the server auto-played. Animated: lock input, return the unthrowable
		/// card, then either deal and throw the server's throwCard (nothing picked from the deck)
		/// or throw back the picked deck card after making sure it is in the hand. Cards re-enable
		/// 2 seconds later. The batch branch places the same cards without animation.
		/// </summary>
		public void HandleThrowTimeout (PlayResponse playResponse)
		{
			view.Hand.ReleaseSelectedCard ();
			bool animate = !playResponse.inBatch;
			if (animate) {
				CoroutineChain chain = CoroutineChain.StartChain (coroutineRunner);
				chain.Add(DisableAllCards());
				chain.Add(DisableSortButtons());

				if (gameModel.unthrowable != null) {
					if (view.Hand.ContainsCard (gameModel.unthrowable)) {
						chain.Add (view.Hand.ReturnCardToPile (gameModel.unthrowable, animate));
					} else {
						view.CardContainer.extraLogStringBuilder.Append (" HandleThrowTimeout Pile onFingerTipCardIndex : " + gameModel.unthrowable.RawIndex);
						chain.Add (DisableDragCoroutine (gameModel.unthrowable));
						chain.Add (AddToPileCoroutine (gameModel.unthrowable));
					}
				}
				if (gameModel.pickedCardFromDeck == null) {
					chain.Add(AutoDealAndThrowCoroutine(gameModel.throwCard, animate));	//this is absolutly necessary if we lost our turn...
				} else {
					if (!view.Hand.ContainsCard(gameModel.pickedCardFromDeck)) {
						view.CardContainer.extraLogStringBuilder.Append (" HandleThrowTimeout Deck onFingerTipCardIndex : " + gameModel.pickedCardFromDeck.RawIndex);
						chain.Add(DisableDragCoroutine(gameModel.pickedCardFromDeck));	//disable drag otherwise it might interfere with our picked card return
						chain.Add(AddToHandCoroutine(gameModel.pickedCardFromDeck));
					}

					chain.Add(view.Hand.ReturnCardToPile(gameModel.pickedCardFromDeck, animate));
				}
				chain.Add(EnableAllCards());
				chain.Add(EnableSortButtons());
				chain.Start();
			} else {
				if (gameModel.unthrowable != null) {
					view.Hand.ReturnCardToPileImmediate (gameModel.unthrowable);
					Card autoDealCard = view.Deck.PickCard (gameModel.throwCard);
					view.Pile.AddCard (autoDealCard, false, 0, false);
				} else if (gameModel.pickedCardFromDeck != null) {
					view.Hand.ReturnCardToPileImmediate (gameModel.pickedCardFromDeck);
				} else {
					Card autoDealCard = view.Deck.PickCard (gameModel.throwCard);
					view.Pile.AddCard (autoDealCard, false, 0, false);
				}
			}

			myPickTurnEndedSignal.Dispatch(true);
		}

		/// <summary>
		/// The chain helpers each do their work and yield once, so CoroutineChain runs them in
		/// order.
		/// </summary>
		private IEnumerator DisableAllCards()
		{
			Card.Clickable = false;
			yield return null;
		}

		/// <summary>
		/// Cards stay disabled for the given duration (2 seconds by default) before they become
		/// clickable again.
		/// </summary>
		private IEnumerator EnableAllCards(float duration = 2f)
		{
			yield return new WaitForSeconds(duration);
			Card.Clickable = true;
			yield return null;
		}

		/// <summary>
		/// Runs on Timing so ReleaseSelectedCardAndDisableAllCards can kill it by handle.
		/// </summary>
		private IEnumerator<float> DisableAndEnableCards(float delay)
		{
			Card.Clickable = false;
			yield return Timing.WaitForSeconds(delay);
			Card.Clickable = true;
		}

		private IEnumerator DisableSortButtons()
		{
			view.DisableSortButtons();
			yield return null;
		}

		private IEnumerator EnableSortButtons()
		{
			view.EnableSortButtons();
			yield return null;
		}

		/// <summary>
		/// Sort buttons turn off now and are re-enabled by a chain after the duration.
		/// </summary>
		private void DisableAndEnableSortButtons(float duration)
		{
			view.DisableSortButtons();
			CoroutineChain timerOnChain = CoroutineChain.StartChain(coroutineRunner);
			timerOnChain.Delay(duration);
			timerOnChain.Add(EnableSortButtons());
			timerOnChain.Start();
		}

		/// <summary>
		/// Deals the card with this raw index from the deck into the hand, then throws it to the
		/// pile, waiting for each step.
		/// </summary>
		private IEnumerator AutoDealAndThrowCoroutine (int rawCardIndex, bool animate)
		{
			yield return view.Deck.AutoDealToHand (rawCardIndex, animate);
			yield return view.Hand.ReturnCardToPile (rawCardIndex, animate);
			yield return null;
		}

		private IEnumerator AddToPileCoroutine (Card card)
		{
			view.Pile.AddCard (card, false, 0, true);
			yield return null;
		}

		private IEnumerator AddToHandCoroutine (Card card)
		{
			view.Hand.AddCard (card);
			yield return null;
		}

		/// <summary>
		/// Stops the drag on a card still held by the finger, then shrinks and reorders the hand to
		/// ten-card layout.
		/// </summary>
		private IEnumerator DisableDragCoroutine(Card card) {
			card.DragEnabled = false;
			view.Hand.ScaleDownLastIndex();
			view.Hand.ReorderHand();
			view.Hand.TenCardRotation();
			yield return null;
		}

		/// <summary>
		/// The server auto-played while this player's throw was still pending. The server's
		/// throwCard is compared with the card the player threw. For a meld from the deck, the
		/// server's card is returned, plus an auto deal and throw if the two differ. For a meld
		/// from the pile, the pile pick is returned with an auto deal. A non-meld mismatch first
		/// puts the thrown card back in the hand.
		/// </summary>
		public void HandleThrowTimeoutWhileWaitingResponse (PlayResponse playResponse)
		{
			view.Hand.ReleaseSelectedCard ();
			LastPlayRequest lastPlayRequest = gameModel.lastPlayRequest;
			bool isMeld = lastPlayRequest.request.isMeld;
			Card thrownCard = lastPlayRequest.thrownCard;
			CoroutineChain chain = CoroutineChain.StartChain (coroutineRunner);
			chain.Add(DisableAllCards());
			chain.Add(DisableSortButtons());
			if (isMeld) {
				if (lastPlayRequest.request.IsFromDeck ()) {
					chain.Add (view.Hand.ReturnCardToPile (view.Hand.GetCardFromRawIndex (playResponse.throwCard), !playResponse.inBatch));
					if (thrownCard.RawIndex != playResponse.throwCard) {
						chain.Add(AutoDealAndThrowCoroutine (gameModel.throwCard, !playResponse.inBatch));
					}	
				} else {
					chain.Add (view.Hand.ReturnCardToPile (view.Hand.GetCardFromRawIndex (lastPlayRequest.lastPickedFromPile), !playResponse.inBatch));
					chain.Add(AutoDealAndThrowCoroutine (gameModel.throwCard, !playResponse.inBatch));
				}
			} else {
				if (thrownCard.RawIndex != playResponse.throwCard) {
					view.Hand.AddCard (thrownCard);
					thrownCard.InstanceClickable = true;
					view.Pile.RemoveTopCard ();
					if (lastPlayRequest.request.IsFromDeck ()) {
						chain.Add (view.Hand.ReturnCardToPile (view.Hand.GetCardFromRawIndex (playResponse.throwCard), !playResponse.inBatch));	
					} else {
						chain.Add (view.Hand.ReturnCardToPile (view.Hand.GetCardFromRawIndex (lastPlayRequest.lastPickedFromPile), !playResponse.inBatch));
						chain.Add(AutoDealAndThrowCoroutine (gameModel.throwCard, !playResponse.inBatch));	
					}
				} 
			}
			chain.Add(EnableAllCards());
			chain.Add(EnableSortButtons());
			chain.Start ();
		}

		/// <summary>
		/// A pass timeout arrived while a throw was pending. The locally thrown card is taken off
		/// the pile back into the hand, the unthrowable card is returned to the pile, and sorting
		/// is disabled for 4 seconds.
		/// </summary>
		public void HandlePassResponseWhileWaitingPlayResponse (bool animate = true)
		{
			DisableAndEnableSortButtons (4f);
			if (gameModel.lastPlayRequest != null) {
				view.Pile.RemoveTopCard ();
				view.Hand.AddCard (gameModel.lastPlayRequest.thrownCard);
			}
			if (gameModel.unthrowable != null) {
				coroutineRunner.startCoroutine (view.Hand.ReturnCardToPile (gameModel.unthrowable, animate));
			}
		}

		/// <summary>
		/// Locks the deck and pile and hides both finishing buttons for the opponent's turn.
		/// </summary>
		public void HandleOpponentTurn ()
		{
			view.DisableDeckAndPile ();
			view.HideGinButton ();
			view.HideKnockButton ();
		}

		/// <summary>
		/// Checks Knock and Gin right after the pick, using the model's deadwood, then locks the
		/// deck and pile.
		/// </summary>
		public void HandlePlayerPickedCard ()
		{
			CheckKnockButtonState (gameModel.GameState, gameModel.DeadwoodValue);
			view.DisableDeckAndPile ();
			myPickTurnEndedSignal.Dispatch (false);
		}

		/// <summary>
		/// Needs an opponent, either current or remembered, otherwise it does nothing. A missing
		/// round result resets the view and reopens the start popup. Missing hand cards reset the
		/// view. Otherwise it matches the visible cards to the server hand, passes the end result,
		/// the no-chips flag and the prepared cards to the meld scene, and marks the popup as shown
		/// so no pause path shows it again.
		/// </summary>
		public void HandleEndRound ()
		{
			bool isOpponentPrepared = TryToPrepareOpponent ();
			if (!isOpponentPrepared) {
				return;
			}
			gameModel.reconnectedGame = false;

			Card[] playerCards = view.GetPlayerCards ();
			if (gameModel.roundFinishResponse == null) {
				logger.W ("Round finish response is null!");
				view.Reset ();
				ShowGameStartPopup ();
				return;
			}
			// The server's hand for this player is chosen by the player's seat position.
			UserHandData scoreCardData = gameModel.roundFinishResponse.roundResult.hands [gameModel.Player.position];
			if (PlayerCardsNotAvailable (playerCards)) {
				view.Reset ();
				return;
			}
			List<int> cardNos = scoreCardData.GetUserCards ();
			// On failure, the container's log is written out and cleared before the exception is
			// rethrown.
			try {
				view.CardContainer.PrepareForTransition (playerCards, cardNos);
			} catch (Exception e) {
				logger.I (this.view.CardContainer.GetLogString ());
				view.CardContainer.ResetLogs ();
				throw e;
			}

			view.CardContainer.ResetLogs ();
			Array.ForEach(playerCards, c => c.gameObject.SetActive(false));

			SceneMeta.Type meldSceneType = gameModel.TableInfo.isPrivate ? SceneMeta.Type.PRIVATE_MELD : SceneMeta.Type.PUBLIC_MELD;
			IDictionary<string, object> parameters = new Dictionary<string, object>();
			if (endGameResponse != null) {
				parameters.Add("GAME_END", endGameResponse);
				endGameResponse = null;
			}
			parameters.Add("NO_CHIPS", leaveTableReceivedBecauseOfNotEnoughChips);
			parameters.Add("CARDS", view.CardContainer.premadeCards);

			// We must unload/reset BackgroundCanvas/StarterView
			SceneMeta.Type currentScene = GinCamera.GetTopScene();
			if (currentScene.IsBuyCoins() || currentScene.IsInbox() || currentScene.IsChest()) {
				GinCamera.UnloadTopScene ();
			}
			GinCamera.SetScene (meldSceneType, parameters, GameToMeldTranslation);
			leaveTableReceivedBecauseOfNotEnoughChips = false;
			didShowGameEndPopup = true;
		}

		/// <summary>
		/// Returns at once if the camera is already at the target or the target lacks a position or
		/// rotation. Running tweens on the main camera are killed first. Rotation, position and,
		/// when given, field of view are then interpolated from their start values with factors
		/// taken from the view's curves over sceneMeta.duration.
		/// </summary>
		private IEnumerator GameToMeldTranslation (Camera directorCam, SceneMeta sceneMeta)
		{
			if (sceneMeta.IsTransformEquals(directorCam)){
				yield break;
			}
			if (DOTween.IsTweening (GinCamera.MainCamera)) {
				DOTween.Kill (GinCamera.MainCamera);
			}

			Transform camTransform = directorCam.transform;
			Vector3 fromPosition = camTransform.position;
			Vector3 fromRotation = camTransform.eulerAngles;
			float fromFov = directorCam.fieldOfView;
			if (!sceneMeta.rotation.HasValue || !sceneMeta.position.HasValue) {
				yield break;
			}
			Vector3 toRotation = sceneMeta.rotation.Value;
			Vector3 toPosition = sceneMeta.position.Value;
			float? toFov = sceneMeta.fov;
			PeakCoroutine translate = new PeakCoroutine(t => {
				float translatePosition = view.CameraPositionCurve.Evaluate(t);
				float translateRotation = view.CameraRotationCurve.Evaluate(t);
				float translateFoV = view.CameraPositionCurve.Evaluate(t);

				GinCamera.MainCamera.transform.eulerAngles = Vector3.Lerp(fromRotation, toRotation, translatePosition);
				GinCamera.MainCamera.transform.position = Vector3.Lerp(fromPosition, toPosition, translateRotation);
				if (toFov != null) {
					GinCamera.MainCamera.fieldOfView = Mathf.Lerp (fromFov, (float)toFov, translateRotation);
				}
			});
			yield return translate.BaseCoroutine(sceneMeta.duration);
		}

		/// <summary>
		/// True for a null or empty array or any null entry, meaning the hand cannot be moved into
		/// the meld scene.
		/// </summary>
		private bool PlayerCardsNotAvailable (Card[] playerCards)
		{
			if (playerCards == null || playerCards.Length == 0) {
				return true;
			}
			foreach (Card playerCard in playerCards) {
				if (playerCard == null) {
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// The first known opponent is remembered, so the meld can still be built after the
		/// opponent leaves. Returns false only when no opponent has ever been known.
		/// </summary>
		private bool TryToPrepareOpponent ()
		{
			if (gameModel.previouslyPlayedOpponent != null) {
				return true;
			}
			if (gameModel.Opponent != null) {
				gameModel.previouslyPlayedOpponent = gameModel.Opponent;
				return true;
			}
			return false;
		}

		/// <summary>
		/// Resets the view and model before loading the lobby, passing the auto-kick and no-chips
		/// flags.
		/// </summary>
		public void ResetAndSwitchToLobbyScreen (bool autoKick = false, bool notEnoughChips = false)
		{
			view.Reset ();
			gameModel.Reset ();
			IDictionary<string, object> parameters = new Dictionary<string, object> ();
			parameters.Add ("AUTO_KICK", autoKick);
			parameters.Add ("NO_CHIPS", notEnoughChips);
			GinCamera.SetScene (SceneMeta.Type.LOBBY, parameters);
		}

		private void HandleTimeOut ()
		{
			view.Reset ();
			gameModel.Reset ();
		}

		/// <summary>
		/// Any pending re-enable is killed before a new one starts, so the latest call decides.
		/// Example: calls at t=0 and t=3 with 5 seconds each re-enable the cards at t=8, not t=5.
		/// </summary>
		public void ReleaseSelectedCardAndDisableAllCards(float delay = 5f)
		{
			view.Hand.ReleaseSelectedCard();
			if (temporaryCardDisablerHandle != default(CoroutineHandle)) {
				Timing.KillCoroutines(temporaryCardDisablerHandle);
			}
			temporaryCardDisablerHandle = Timing.RunCoroutine (DisableAndEnableCards (delay));
		}
	}
}
