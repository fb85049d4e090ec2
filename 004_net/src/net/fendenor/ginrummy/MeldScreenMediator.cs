/*
 * Runs the meld screen that shows a finished gin rummy round. It hooks its own transitions into
 * the shared game state machine, builds both hands' meld layouts from a round finish response, and
 * plays chained card, balloon, gin or undercut and jackpot animations. It then sends the user to
 * the game, lobby or tournament scene, or shows an end-of-game popup. PrepareMediator must run
 * first: it stores the response that StartCardAnimations and the balloon steps read. Each
 * animation path ends by raising APP_MELD_ANIM_END, and timeouts or a server start-game event
 * leave the screen through SwitchScreen. A flag for leaving without enough chips and a pause flag
 * steer every branch.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using net.fendenor.gaminglib.audio;
using net.fendenor.gaminglib.fsm;
using net.fendenor.gaminglib.util;
using net.fendenor.ginrummy.director;
using net.fendenor.ginrummy.meld;
using net.fendenor.ginrummy.signals;
using net.fendenor.ginrummy.tournament;
using net.fendenor.ginrummy.util;
using net.fendenor.ginrummy.util.statemachine;
using strange.extensions.mediation.impl;
using UnityEngine;
using Card = net.fendenor.ginrummy.game.Card;
using Set = net.fendenor.ginrummy.game.Set;
using Mathf = UnityEngine.Mathf;

namespace net.fendenor.ginrummy
{
	public class MeldScreenMediator : Mediator
	{
		/// <summary>
		/// Seconds budget for the whole meld sequence. GetCardAnimationDuration subtracts fixed
		/// segment lengths and the scene load time from it to get the time left for card moves.
		/// </summary>
		private const float TOTAL_ANIMATION_DURATION = 17.0f;

		/// <summary>
		/// Kept so Reset can stop the running countdown. It is null until PrepareMediator starts a
		/// countdown for a round with no end-game response.
		/// </summary>
		private IEnumerator countdownEnumerator;

		private GameEndPopup gameEndPopup;
		private WinPopup winPopup;
		/// <summary>
		/// Set by PrepareMediator. StartCardAnimations and the balloon, gin and undercut steps read
		/// it, so they must not run before PrepareMediator.
		/// </summary>
		private RoundFinishResponse roundFinishResponse;

		/// <summary>
		/// True when the player must leave because of missing chips. It controls the leave button,
		/// the timer fade-in and lobby-versus-game routing. SwitchToLobbyScreen clears it, and so
		/// does SwitchScreen when the meld scene is not on top.
		/// </summary>
		private bool leaveTableReceivedBecauseOfNotEnoughChips;
		/// <summary>
		/// Set on application pause and cleared by PrepareMediator. While true, the balloon, gin,
		/// undercut and jackpot steps jump straight to their end callbacks.
		/// </summary>
		public bool interrupted;
		/// <summary>
		/// When true, HandleGameEndOnMeld shows neither the win popup nor the game-end popup.
		/// </summary>
		public bool unloading;
		/// <summary>
		/// Safe chip amount copied from the model before the model value is zeroed. The jackpot
		/// animation shows this amount.
		/// </summary>
		private int safeChips;
		/// <summary>
		/// Built in OnRegister and handed to the gin and undercut chains. The lambda reads the
		/// not-enough-chips field when it runs, not when it was created.
		/// </summary>
		private Action UpdateScoresAction;
		/// <summary>
		/// True between AddListeners and RemoveListeners. HandleGameEnd ignores the end-game
		/// transition while it is false.
		/// </summary>
		private bool isActive;

		/// <summary>
		/// The chain most recently built by StartCardAnimations.
		/// </summary>
		public CoroutineChain cardAnimations;

		[Inject]
		public MeldScreenView view { get; set; }

		[Inject]
		public IPopupManager popupManager { get; set; }

		[Inject]
		public UserModel userModel { get; set; }

		[Inject]
		public LeaveTableRequestSignal leaveTableRequestSignal { get; set; }

		[Inject]
		public GameModel gameModel { get; set; }

		[Inject]
		public ICoroutineRunner coroutineRunner { get; set; }

		[Inject]
		public IAudioManager audioManager { get; set; }

		[Inject]
		public INotificationManager notificationManager { get; set; }

		[Inject]
		public StartGameSignal StartGameSignal { get; set; }

		[Inject]
		public EndGameSignal EndGameSignal { get; set; }

		[Inject]
		public LeaveTableSignal LeaveTableSignal { get; set; }

		[Inject]
		public JoinTableSignal JoinTableSignal { get; set; }

		[Inject]
		public LoginSuccessSignal LoginSuccessSignal { get; set; }

		[Inject]
		public LeaveConfirmPopupNoButtonPressedSignal LeaveConfirmPopupNoButtonPressedSignal { get; set; }

		[Inject]
		public ChestModel ChestModel { get; set; }

		public override void OnRegister()
		{
			// The view gets this mediator before any state machine transition can call back into
			// it.
			view.Initialize(this);
			UpdateScoresAction = () => { view.rightPanel.UpdateScores(leaveTableReceivedBecauseOfNotEnoughChips); };

			// Adds transitions to the state machine held by gameModel, which other screens share.
			// Calling this again would register the same transitions a second time.
			SetupFsm();
		}


		/// <summary>
		/// Paired with RemoveListeners. Both toggle isActive, so the end-game handler only acts
		/// while the signals are subscribed.
		/// </summary>
		public void AddListeners()
		{
			isActive = true;
			StartGameSignal.AddListener(OnStartGame);
			EndGameSignal.AddListener(OnEndGame);
			LeaveTableSignal.AddListener(OnLeaveTable);
			JoinTableSignal.AddListener(OnJoinTable);
			LoginSuccessSignal.AddListener(OnLoginSuccess);
			LeaveConfirmPopupNoButtonPressedSignal.AddListener(OnLeaveConfirmPopupNoButtonPressed);
		}

		public void RemoveListeners()
		{
			isActive = false;
			StartGameSignal.RemoveListener(OnStartGame);
			EndGameSignal.RemoveListener(OnEndGame);
			LeaveTableSignal.RemoveListener(OnLeaveTable);
			JoinTableSignal.RemoveListener(OnJoinTable);
			LoginSuccessSignal.RemoveListener(OnLoginSuccess);
			LeaveConfirmPopupNoButtonPressedSignal.RemoveListener(OnLeaveConfirmPopupNoButtonPressed);
		}

		/// <summary>
		/// Server signals are not handled here directly. They become state machine events, and the
		/// current state decides which registered action, if any, runs.
		/// </summary>
		public void OnStartGame(StartGameResponse response)
		{
			gameModel.StateMachine.HandleEvent(FsmEvent.SERVER_START_GAME);
		}

		public void OnEndGame(EndGameResponse response)
		{
			gameModel.StateMachine.HandleEvent(FsmEvent.SERVER_END_GAME, response);
		}

		public void OnLeaveTable(LeaveTableResponse response)
		{
			// The local value is always true, so the flag is set only when the leave happened
			// after the game started and the server reports noChips. Example: beforeStart false
			// and noChips true gives true; beforeStart true gives false whatever noChips is.
			bool noChips = true;
			leaveTableReceivedBecauseOfNotEnoughChips = !response.beforeStart
			                                            && response.noChips == noChips;
		}

		public void OnJoinTable()
		{
			// A rejoin only changes scene when the meld screen is the top scene.
			if (GinCamera.GetTopScene().IsMeld())
			{
				SwitchToGameScreen();
			}
		}

		public void OnLoginSuccess(LoginType loginType, LoginResponse loginResponse)
		{
			// Switches only when the server says the user is still in a game or a tutorial is
			// running, and only from the meld scene.
			if (loginResponse.isInGame || gameModel.isTutorialActive)
			{
				if (GinCamera.GetTopScene().IsMeld())
				{
					SwitchToGameScreen();
				}
			}
		}

		public void OnLeaveConfirmPopupNoButtonPressed()
		{
			// Declining to leave is treated like the meld countdown expiring, which moves the
			// state machine on toward the next game.
			HandleMeldTimeOut();
		}

		private void HandleMeldTimeOut()
		{
			// Guarded so a late timer or popup callback does nothing once another scene is on top.
			if (GinCamera.GetTopScene().IsMeld())
			{
				gameModel.StateMachine.HandleEvent(FsmEvent.APP_MELD_TIME_OUT);
			}
		}

		/// <summary>
		/// Loads "Meld" view, setups callbacks and starts timer.
		/// </summary>
		/// <param name="sceneLoadDuration">Estimated duration (in seconds) for loading "Meld" view.</param>
		internal void PrepareMediator(RoundFinishResponse roundFinishResponse, bool notEnoughChips, float sceneLoadDuration)
		{
			// Clears the per-round popup references and the pause flag so nothing from the
			// previous round leaks into this one.
			gameEndPopup = null;
			winPopup = null;
			interrupted = false;
			this.roundFinishResponse = roundFinishResponse;
			leaveTableReceivedBecauseOfNotEnoughChips = notEnoughChips;

			EndGameResponse endGameResponse = gameModel.endGameResponse;
			// Without an end-game response the next round is counted down. With one, the stored
			// response is raised at once; in the early meld states that event maps back to the
			// same state with no action. JackPotAnimationEndCallback raises it again later.
			if (endGameResponse == null)
			{
				view.countdown.text = roundFinishResponse.nextRound.ToString();
				// The countdown length comes from the response's own remaining-seconds calculation
				// for nextRound.
				countdownEnumerator = StartCountDown(roundFinishResponse.CalculateRemainingSeconds(roundFinishResponse.nextRound));
				StartCoroutine(countdownEnumerator);
			}
			else
			{
				gameModel.StateMachine.HandleEvent(FsmEvent.SERVER_END_GAME, gameModel.endGameResponse);
			}

			view.PrepareDoppelGangers(roundFinishResponse);
			view.ResetView();
			ShowLeaveButton();

			// On a won safe the model's safe chips are captured for the jackpot animation, then
			// zeroed in the model.
			if (endGameResponse != null && endGameResponse.winSafe)
			{
				safeChips = gameModel.safeChips;
				gameModel.safeChips = 0;
			}

			view.rightPanel.OnRoundFinish(roundFinishResponse);
			// Runs after the view is reset and doppelgangers are prepared, because the meld data
			// is resolved against the view's card objects.
			ProcessResponse(roundFinishResponse, sceneLoadDuration);
		}

		private IEnumerator StartCountDown(int countdown)
		{
			// Shows each remaining second, then waits one second. Example: 3 shows 3, 2, 1 and
			// times out after three seconds; 0 or less times out at once.
			while (countdown > 0)
			{
				view.countdown.text = countdown.ToString();
				countdown--;
				yield return new WaitForSeconds(1);
			}

			// If an end-game response arrived while counting, the timeout is left to the end-game
			// flow.
			if (gameModel.endGameResponse == null)
				HandleMeldTimeOut();
		}

		void OnApplicationPause()
		{
			// Makes every later animation step take its skip branch, and tells the view to skip
			// what is playing now.
			interrupted = true;
			view.SkipAnimations();
		}

		private void ProcessResponse(RoundFinishResponse roundFinishResponse, float SceneLoadDuration)
		{
			roundFinishResponse.ProcessRoundFinishResponse();
			int tablePlayerPosition = gameModel.Player.position;
			// Seats are 0 and 1, so the opponent is the other one: 0 gives 1, 1 gives 0. The hands
			// array is indexed by seat.
			int tableOpponentPosition = (tablePlayerPosition + 1) % 2;

			UserHandData playerHand = roundFinishResponse.roundResult.hands[tablePlayerPosition];
			UserHandData opponentHand = roundFinishResponse.roundResult.hands[tableOpponentPosition];

			// Player cards are found by scanning view.playerCards, opponent cards through
			// view.opponentCards. Both lookups throw ArgumentException for an unknown raw index.
			UserMeldData playerMeldData = new UserMeldData(
				validPiles: GetMeldGroups(playerHand, GetPlayerCard),
				leftCards: GetLeftCards(playerHand, GetPlayerCard),
				removedCards: GetRemovedCards(playerHand, GetPlayerCard));

			UserMeldData opponentMeldData = new UserMeldData(
				validPiles: GetMeldGroups(opponentHand, GetOpponentCard),
				leftCards: GetLeftCards(opponentHand, GetOpponentCard),
				removedCards: GetRemovedCards(opponentHand, GetOpponentCard));

			float cardAnimationDuration = GetCardAnimationDuration(roundFinishResponse, SceneLoadDuration);

			RoundResult roundResult = roundFinishResponse.roundResult;

			// The PLAYER label goes to the meld panel when the player is meltUser and the result
			// is not an undercut, or when the previous opponent is meltUser and it is an undercut.
			// Example: the opponent knocks and is undercut, so the label is PLAYER.
			UserType meldUserType = (UserType)(roundResult.meltUser.Equals(gameModel.Player.uid) && !roundFinishResponse.IsRoundResultTypeUndercut
			                                   || (roundResult.meltUser.Equals(gameModel.previouslyPlayedOpponent.uid) && roundFinishResponse.IsRoundResultTypeUndercut) ? UserType.PLAYER : UserType.OPPONENT);

			view.meldPanel.Initialize(playerMeldData, opponentMeldData, cardAnimationDuration, meldUserType, roundFinishResponse.roundResult.scores.scoreType);
		}

		private float GetCardAnimationDuration(RoundFinishResponse roundFinishResponse, float sceneLoadDuration)
		{
			// Example: an undercut that ends the game with a won safe, and a scene load of 1.5 s.
			// 17 - 2.35 - 2.1 - 4 - 1.5 = 7.05 seconds for card moves.
			float cardAnimationDuration = TOTAL_ANIMATION_DURATION;

			cardAnimationDuration -= 2.35f; //Meld Panel animation duration
			if (roundFinishResponse.IsRoundResultTypeUndercut)
			{
				cardAnimationDuration -= 2.1f; //Balloon and Undercut
			}
			else if (roundFinishResponse.IsRoundResultTypeGin)
			{
				cardAnimationDuration -= 2.6f; //Balloon and Gin
			}

			if (gameModel.endGameResponse != null && gameModel.endGameResponse.winSafe)
			{
				cardAnimationDuration -= 4; //Jackpot is animated
			}

			// Clamped so a long scene load cannot make the duration negative.
			return Mathf.Max(0f, cardAnimationDuration - sceneLoadDuration);
		}

		private Card[] GetLeftCards(UserHandData userHandData, Func<int, Card> getCardDelegate)
		{
			// Keeps the server's order. Each raw index becomes a view card, and an unknown index
			// throws from the lookup delegate.
			Card[] leftCards = new Card[userHandData.leftCards.Count];

			for (int i = 0; i < leftCards.Length; i++)
			{
				leftCards[i] = getCardDelegate(userHandData.leftCards[i]);
			}
			return leftCards;
		}

		private Card[] GetRemovedCards(UserHandData userHandData, Func<int, Card> getCardDelegate)
		{
			Card[] removedCards = new Card[userHandData.removedCards.Count];
			for (int i = 0; i < userHandData.removedCards.Count; i++)
			{
				removedCards[i] = getCardDelegate(userHandData.removedCards[i]);
			}
			return removedCards;
		}

		private MeldGroup[] GetMeldGroups(UserHandData userHandData, Func<int, Card> getCardDelegate)
		{
			// Each pile becomes one MeldGroup. Attached cards in a pile are recorded as
			// AttachedCard entries with their raw index; the other cards are resolved into
			// groupCards.
			List<CardGroupData> validPiles = userHandData.validPiles;
			int pileCount = validPiles.Count;
			MeldGroup[] groups = new MeldGroup[pileCount];

			// layoutIndex runs on across all piles without resetting. Example: pile 0 holds 3
			// cards and pile 1 holds 4 with its last one attached, so that attached card gets
			// layoutIndex 6.
			int layoutIndex = 0;
			for (int group = 0; group < pileCount; group++)
			{
				List<int> meldCards = validPiles[group].cards;
				groups[group].type = (Set.Type)validPiles[group].sequenceType;
				groups[group].groupCards = new Card[meldCards.Count];
				groups[group].attachedCards = new AttachedCard[validPiles[group].attachedCards.Count];
				int meldCardCount = meldCards.Count;
				int attachedCardIndex = 0;
				for (int card = 0; card < meldCardCount; card++)
				{
					// An attached card is not resolved to a Card. Its slot in groupCards at the
					// same position stays unset.
					if (validPiles[group].attachedCards.Contains(meldCards[card]))
					{
						groups[group].attachedCards[attachedCardIndex].layoutIndex = layoutIndex;
						groups[group].attachedCards[attachedCardIndex].rawIndex = meldCards[card];
						attachedCardIndex++;
					}
					else
					{
						groups[group].groupCards[card] = getCardDelegate(meldCards[card]);
					}
					layoutIndex++;
				}
			}

			return groups;
		}

		private Card GetOpponentCard(int rawIndex)
		{
			// A missing opponent card is an error rather than a null result, so bad response data
			// stops ProcessResponse.
			Card card = view.opponentCards.GetCard(rawIndex);
			if (card != null)
			{
				return card;
			}
			throw new ArgumentException("Could not find nor create opponent card : " + rawIndex);
		}

		private Card GetPlayerCard(int rawIndex)
		{
			// Linear search by raw index over the player's view cards.
			for (int i = 0; i < view.playerCards.Length; i++)
			{
				if (view.playerCards[i].RawIndex == rawIndex)
				{
					return view.playerCards[i];
				}
			}
			throw new ArgumentException("Could not find player card : " + rawIndex);
		}

		private int[] HandDataToArray(UserHandData userHandData)
		{
			// Ten fixed slots: leftover cards first, then non-attached pile cards. Unused slots
			// stay 0, and more than ten cards throws IndexOutOfRangeException.
			int[] cards = new int[10];
			int index = 0;
			int leftOverCount = userHandData.leftCards.Count;
			int pileCount = userHandData.validPiles.Count;
			for (int i = 0; i < leftOverCount; i++)
			{
				cards[index++] = userHandData.leftCards[i];
			}
			for (int j = 0; j < pileCount; j++)
			{
				int cardCount = userHandData.validPiles[j].cards.Count;
				for (int i = 0; i < cardCount; i++)
				{
					if (userHandData.validPiles[j].attachedCards.Contains(userHandData.validPiles[j].cards[i]))
					{
						continue;
					}
					cards[index++] = userHandData.validPiles[j].cards[i];
				}
			}
			return cards;
		}

		private int[] PlayerHandToArray()
		{
			// Fixed at ten slots, so more than ten view cards would throw
			// IndexOutOfRangeException.
			int[] cards = new int[10];
			for (var i = 0; i < view.playerCards.Length; ++i)
			{
				cards[i] = view.playerCards[i].RawIndex;
			}
			return cards;
		}

		private void SetupFsm()
		{
			FiniteStateMachine<FsmState, FsmEvent> fsm = gameModel.StateMachine;

			// SERVER_END_GAME in these states maps back to the same state with no action. It is
			// absorbed until the animations finish and JackPotAnimationEndCallback raises it
			// again.
			fsm.AddTransition(FsmState.WAITING_KNOCK_ANIMATION, FsmEvent.SERVER_END_GAME, FsmState.WAITING_KNOCK_ANIMATION);
			fsm.AddTransition(FsmState.MELD_START, FsmEvent.SERVER_END_GAME, FsmState.MELD_START);
			fsm.AddTransition(FsmState.MELD_ANIM_START, FsmEvent.SERVER_END_GAME, FsmState.MELD_ANIM_START);

			// Entering MELD_ANIM_START starts the card animations.
			fsm.AddTransition(FsmState.MELD_START, FsmEvent.APP_MELD_ANIM_START, FsmState.MELD_ANIM_START, StartCardAnimations);

			// From MELD_START the end event skips MeldAnimationEnd, so no score update or timer
			// fade runs on this path.
			fsm.AddTransition(FsmState.MELD_START, FsmEvent.APP_MELD_ANIM_END, FsmState.MELD_ANIM_END);
			fsm.AddTransition(FsmState.MELD_ANIM_START, FsmEvent.APP_MELD_ANIM_END, FsmState.MELD_ANIM_END, MeldAnimationEnd);
			// Timeouts while animating or after the animations go to WAITING_GAME_START and leave
			// the screen.
			fsm.AddTransition(FsmState.MELD_ANIM_START, FsmEvent.APP_MELD_TIME_OUT, FsmState.WAITING_GAME_START, SwitchScreen);
			fsm.AddTransition(FsmState.MELD_ANIM_END, FsmEvent.APP_MELD_TIME_OUT, FsmState.WAITING_GAME_START, SwitchScreen);
			// Only from MELD_ANIM_END does the end-game event reach GAME_END with its handler. In
			// WAITING_GAME_START it runs the handler but keeps the state.
			fsm.AddTransition<EndGameResponse>(FsmState.MELD_ANIM_END, FsmEvent.SERVER_END_GAME, FsmState.GAME_END, HandleGameEnd);
			fsm.AddTransition<EndGameResponse>(FsmState.WAITING_GAME_START, FsmEvent.SERVER_END_GAME, FsmState.WAITING_GAME_START, HandleGameEnd);

			// Closing the game-end popup and a timeout are handled the same way: both set up the
			// next game.
			fsm.AddTransition(FsmState.GAME_END, FsmEvent.CLIENT_CLOSE_GAME_END_POPUP, FsmState.WAITING_GAME_START, HandleMeldTimeoutForNewGame);
			fsm.AddTransition(FsmState.GAME_END, FsmEvent.APP_MELD_TIME_OUT, FsmState.WAITING_GAME_START, HandleMeldTimeoutForNewGame);

			// A server start-game event leaves the meld screen from every meld state listed here.
			fsm.AddTransition(FsmState.MELD_START, FsmEvent.SERVER_START_GAME, FsmState.GAME_START, SwitchScreen);
			fsm.AddTransition(FsmState.MELD_ANIM_START, FsmEvent.SERVER_START_GAME, FsmState.GAME_START, SwitchScreen);
			fsm.AddTransition(FsmState.MELD_ANIM_END, FsmEvent.SERVER_START_GAME, FsmState.GAME_START, SwitchScreen);
			fsm.AddTransition(FsmState.GAME_END, FsmEvent.SERVER_START_GAME, FsmState.GAME_START, SwitchScreen);
			fsm.AddTransition(FsmState.WAITING_GAME_START, FsmEvent.SERVER_START_GAME, FsmState.GAME_START, SwitchScreen);
		}

		public void StartCardAnimations()
		{
			CoroutineChain opponentDwChain = view.meldPanel.GetDeadwoodChain(UserType.OPPONENT);
			CoroutineChain opponentMeldChain = view.meldPanel.GetMeldChain(UserType.OPPONENT);
			CoroutineChain opponentLayoffChain = view.meldPanel.GetLayoffChain(UserType.OPPONENT);

			CoroutineChain playerDwChain = view.meldPanel.GetDeadwoodChain(UserType.PLAYER);
			CoroutineChain playerMeldChain = view.meldPanel.GetMeldChain(UserType.PLAYER);
			CoroutineChain playerLayoffChain = view.meldPanel.GetLayoffChain(UserType.PLAYER);

			// Opponent meld then opponent deadwood, and player meld then player deadwood. The
			// names meldChain and layoffChain stand as written.
			var meldChain = opponentMeldChain.Link(opponentDwChain);
			var layoffChain = playerMeldChain.Link(playerDwChain);

			var startChain = CoroutineChain.StartChain(StartCoroutine).Delay(0.5f);

			Action playNotificationSound = delegate { view.meldPanel.ShowNotification(); };

			if (view.meldPanel.shouldShowNotification)
			{
				meldChain.Add(playNotificationSound);
			}

			// Unlike ProcessResponse, this choice ignores undercut and depends only on whether the
			// player is meltUser.
			var meldUserType = (UserType)(roundFinishResponse.roundResult.meltUser.Equals(gameModel.Player.uid) ? UserType.PLAYER : UserType.OPPONENT);

			if (meldUserType == UserType.PLAYER)
			{
				// When the player melted: half-second delay, player meld and deadwood, opponent
				// meld and deadwood, player layoffs, then opponent layoffs.
				cardAnimations = startChain
					.Link(layoffChain)
					.Link(meldChain)
					.Link(playerLayoffChain)
					.Link(opponentLayoffChain);
			}
			else
			{
				// Otherwise the opponent's meld block comes first and the opponent's layoffs come
				// before the player's.
				cardAnimations = startChain
					.Link(meldChain)
					.Link(layoffChain)
					.Link(opponentLayoffChain)
					.Link(playerLayoffChain);
			}

			// In a tutorial the tutorial view gets the finish event, and the win streak and
			// balloon steps do not run.
			if (gameModel.isTutorialActive)
			{
				cardAnimations.onFinish += delegate { view.tutorialView.CardLayoffFinished(); };
			}
			else
			{
				cardAnimations.onFinish += OnCardAnimationsFinish;
			}

			cardAnimations.Start();
			view.rightPanel.ShowWinStreaksBeforeGameResult();
		}

		void OnCardAnimationsFinish()
		{
			// Win streak updates run after the cards settle and before the balloon sequence
			// starts.
			view.AnimateWinStreakMeterIfNecessary();
			view.rightPanel.ShowWinStreaksAfterGameResult();
			StartBaloonAnimations();
		}

		private void ShowLeaveButton()
		{
			// The leave button shows only outside a tutorial, and only when the game has ended or
			// the player is out of chips.
			bool showLeaveButton = !gameModel.isTutorialActive && (gameModel.endGameResponse != null || leaveTableReceivedBecauseOfNotEnoughChips);

			if (showLeaveButton)
				view.ShowLeaveButton();
		}

		private void StartBaloonAnimations()
		{
			// Paused or batched results skip all balloon, gin and undercut visuals, but still
			// raise the end event.
			if (interrupted || roundFinishResponse.inBatch)
			{
				MeldAnimationEndCallback();
				return;
			}
			// Same seat rule as ProcessResponse: the opponent is whichever of 0 and 1 the player
			// is not.
			int opponentIndex = 0;
			if (gameModel.Player.position == 0)
			{
				opponentIndex = 1;
			}

			int opponentSum = roundFinishResponse.roundResult.hands[opponentIndex].sum;
			int playerSum = roundFinishResponse.roundResult.hands[gameModel.Player.position].sum;
			var balloonChain = view.balloonAnimation.GetBaloonAnimationChain(opponentSum, playerSum);

			// Each result type plays its own follow-up after the balloons. A plain knock goes
			// straight to the end callback.
			if (roundFinishResponse.IsRoundResultTypeGin)
				balloonChain.onFinish += StartGinAnimations;
			else if (roundFinishResponse.IsRoundResultTypeUndercut)
				balloonChain.onFinish += StartUndercutAnimations;
			else
				balloonChain.onFinish += MeldAnimationEndCallback;

			balloonChain.Start();

		}

		public void ShowTutorialBalloons()
		{
			// Shows both balloons with fixed tutorial values and positions instead of values from
			// the round result.
			view.balloonAnimation.Reset();

			var opponentChain = view.balloonAnimation.ShowBalloon(view.balloonAnimation.opponent, 84, new Vector3(-500, 0, -25));
			opponentChain.Start();

			var playerChain = view.balloonAnimation.ShowBalloon(view.balloonAnimation.player, 0, new Vector3(-500, -150, -25));
			playerChain.Start();

			view.meldPanel.ShowNotification();
		}

		public void ContinueTutorialBalloons(Action callback)
		{
			Vector3 softPosition = new Vector3(-400, -50, -25);

			view.balloonAnimation.ConfigureBalloonPaths(softPosition);

			// Both balloons move to one shared position together over 0.1 s. Then the balloons
			// move to the player, then the gin effect flies to the player score and refreshes
			// scores, then the callback runs.
			var smallMoveChain = CoroutineChain
				.StartChain(coroutineRunner)
				.Parallel(ViewUtil.MoveCoroutine(view.balloonAnimation.opponent.gameObject, softPosition, 0.1f, false, view.balloonAnimation.easeInOut))
				.Parallel(ViewUtil.MoveCoroutine(view.balloonAnimation.player.gameObject, softPosition, 0.1f, false, view.balloonAnimation.easeInOut));

			var opponentToPlayerChain = view.balloonAnimation.MoveBalloons(UserType.PLAYER, 84);

			smallMoveChain.Link(opponentToPlayerChain);


			Vector3 playerScorePosition = view.rightPanel.playerScore.transform.position;
			smallMoveChain.Link(view.ginAnimation.GetGinAnimationChain(playerScorePosition, UpdateScoresAction));


			smallMoveChain.onFinish += callback;
			smallMoveChain.Start();
		}

		private void StartGinAnimations()
		{
			// Rechecked here because a pause can happen while the balloons play.
			if (interrupted || roundFinishResponse.inBatch)
			{
				MeldAnimationEndCallback();
				return;
			}
			Vector3 scorePosition;
			ParticleSystem ps;
			// The gin effect flies to the score and particle system of whoever melted.
			if (roundFinishResponse.roundResult.meltUser.Equals(gameModel.Player.uid))
			{
				scorePosition = view.rightPanel.playerScore.transform.position;
				ps = view.playerParticle;
			}
			else
			{
				scorePosition = view.rightPanel.opponentScore.transform.position;
				ps = view.opponentParticle;
			}

			var ginChain = view.ginAnimation.GetGinAnimationChain(scorePosition, UpdateScoresAction)
				.Add(() =>
				{
					ps.Simulate(ps.duration); //Go to end
					ps.time = 0; //Revert time to start
					ps.Play(); //Start
				});
			ginChain.onFinish += delegate { MeldAnimationEndCallback(); };
			ginChain.Start();
		}

		private void StartUndercutAnimations()
		{
			if (interrupted || roundFinishResponse.inBatch)
			{
				MeldAnimationEndCallback();
				return;
			}
			Vector3 scorePosition;
			// The undercut effect targets the image of the side that did not melt.
			if (roundFinishResponse.roundResult.meltUser.Equals(gameModel.Player.uid))
			{
				scorePosition = view.rightPanel.opponentImage.gameObject.transform.position;
			}
			else
			{
				scorePosition = view.rightPanel.playerImage.gameObject.transform.position;
			}

			var undercutChain = view.undercutAnimation.GetUndercutAnimationChain(scorePosition, UpdateScoresAction);
			undercutChain.onFinish += delegate { MeldAnimationEndCallback(); };
			undercutChain.Start();
		}

		private void MeldAnimationEnd()
		{
			// Runs on the MELD_ANIM_START to MELD_ANIM_END transition.
			view.rightPanel.UpdateScores(leaveTableReceivedBecauseOfNotEnoughChips);
			if (gameModel.endGameResponse == null)
			{
				// The next-round timer is faded in only when the game continues and the player is
				// not being removed for chips.
				if (!leaveTableReceivedBecauseOfNotEnoughChips)
				{
					view.timer.SetActive(true);
					StartCoroutine(ViewUtil.FadeCoroutine(view.timer, 0, 1, 1, null, null));
				}
			}
			else
			{
				view.rightPanel.OnEndGame(gameModel.endGameResponse);
			}
		}

		private void MeldAnimationEndCallback()
		{
			// While the game continues the state machine just moves on. Once the game has ended, a
			// jackpot animation may play first.
			if (gameModel.endGameResponse == null)
			{
				gameModel.StateMachine.HandleEvent(FsmEvent.APP_MELD_ANIM_END);
			}
			else
			{
				// The jackpot is skipped when no safe was won, for batched results, and after a
				// pause.
				if (!gameModel.endGameResponse.winSafe || gameModel.endGameResponse.inBatch || interrupted)
				{
					JackPotAnimationEndCallback();
				}
				else
				{
					CoroutineChain jackpotChain;
					// Winner comes as a string, so the player's uid is compared in string form.
					if (gameModel.endGameResponse.winner.Equals(gameModel.Player.uid.ToString()))
					{
						audioManager.PlaySfx("Jackpot won");
						jackpotChain = view.jackpotAnimation.GetJackpotAnimationChain(safeChips, true);
					}
					else
					{
						audioManager.PlaySfx("Jackpot lost");
						jackpotChain = view.jackpotAnimation.GetJackpotAnimationChain(safeChips, false);
					}
					jackpotChain.onFinish += delegate { JackPotAnimationEndCallback(); };
					jackpotChain.Start();
				}
			}
		}

		private void JackPotAnimationEndCallback()
		{
			// Order matters: the state must reach MELD_ANIM_END before the stored end-game event
			// is raised. Raised earlier, that event would be absorbed by the self-transitions and
			// the end-game handler would not run.
			gameModel.StateMachine.HandleEvent(FsmEvent.APP_MELD_ANIM_END);
			if (gameModel.endGameResponse != null)
			{
				gameModel.StateMachine.HandleEvent(FsmEvent.SERVER_END_GAME, gameModel.endGameResponse);
			}
		}

		private void HandleGameEnd(EndGameResponse response)
		{
			// Inactive mediators ignore the transition, so no popups appear after the listeners
			// are removed.
			if (isActive)
			{
				HandleGameEndOnMeld(response);
			}
		}

		private void HandleGameEndOnMeld(EndGameResponse response)
		{
			bool isPlayerWinner = response.winner.Equals(gameModel.Player.uid.ToString());

			if (gameModel.IsTournamentTable)
			{
				// Tournament results are stored as 1 for a win and 2 otherwise. Only a win clears
				// IsOpponentLeft.
				if (isPlayerWinner)
				{
					gameModel.LastTournamentGameResult = 1;
					gameModel.IsOpponentLeft = false;
				}
				else
				{
					gameModel.LastTournamentGameResult = 2;
				}

				// The two-second wait runs on the shared coroutine runner, so it does not depend
				// on this mediator's own coroutines.
				coroutineRunner.startCoroutine(SwitchTournamentAfterDelay(2f));
			}
			else
			{
				if (!unloading)
					if (isPlayerWinner)
					{
						// The popups read player, opponent and table data from the model, so they
						// are built before gameModel.Reset.
						ShowWinPopup(response);
					}
					else
					{
						ShowGameEndPopup(response);
					}
				gameModel.Reset();

				// When no one won the safe, a rollover notice follows one second later.
				if (!response.winSafe)
				{
					CoroutineChain
						.StartChain(coroutineRunner)
						.Delay(1)
						.Add(() => notificationManager.ShowNotification("There was no jackpot winner! JACKPOT is going to rollover for next game."))
						.Start();
				}
			}
		}

		private IEnumerator SwitchTournamentAfterDelay(float seconds)
		{
			yield return new WaitForSeconds(seconds);
			// The scene changes before the model is reset.
			TournamentSceneManager.ChangeSceneToTournament();
			gameModel.Reset();
		}

		private UserChest GetEarnedChest(EndGameResponse response)
		{
			// A chest in the response with a non-empty type is used directly. Otherwise an
			// unclaimed chest from this game is looked up, and if none is found the empty response
			// chest is returned.
			if (!string.IsNullOrEmpty(response.earnedChest.chestType))
			{
				return response.earnedChest;
			}

			List<UnclaimedChest> chests = ChestModel.GetUnclaimedChestsSorted();
			foreach (UnclaimedChest chest in chests)
			{
				if (chest.gameId == response.gameId)
				{
					return chest.chest;
				}
			}

			return response.earnedChest; //returns an empty chest
		}

		private void ShowWinPopup(EndGameResponse response)
		{
			User opponent = gameModel.previouslyPlayedOpponent;
			// Win is twice the bet, less twice AmountToSafeChips when the safe was not won.
			// Example: bet 100 and AmountToSafeChips 10 give 180, or 200 with a won safe.
			long chipAmount = gameModel.TableInfo.bet * 2;
			string gameScore = gameModel.Player.score + "vs" + opponent.score;
			if (!response.winSafe)
			{
				chipAmount -= gameModel.TableInfo.AmountToSafeChips * 2;
			}

			var winPopupData = new WinPopup.WinPopupData
			{
				opponentUid = opponent.uid.ToString(),
				opponentName = opponent.name,
				gameScore = gameScore,
				chipAmount = chipAmount,
				timeout = 6.6f,
				isGuest = userModel.user.IsGuest,
				chest = GetEarnedChest(response),
				gameId = gameModel.gameId
			};

			winPopup = popupManager.GetWinPopup(winPopupData);
			// When the popup times out, it continues like the meld countdown expiring.
			winPopup.onTimeout = HandleMeldTimeOut;
			winPopup.Present();
		}

		private void ShowGameEndPopup(EndGameResponse response)
		{
			User opponent = gameModel.previouslyPlayedOpponent;
			gameEndPopup = popupManager.GetGameEndPopup();
			gameEndPopup.GamePlayed(response, userModel, gameModel, opponent.name.ToUpper());
			gameEndPopup.LeftUser = gameModel.Player;
			gameEndPopup.RightUser = opponent;
			gameEndPopup.timeout = 5f;
			// A player out of chips goes to the lobby with the no-chips flag off. Anyone else
			// sends a leave request, or returns to the tournament.
			gameEndPopup.greyButtonAction = () =>
			{
				if (leaveTableReceivedBecauseOfNotEnoughChips)
				{
					SwitchToLobbyScreen(false);
				}
				else
				{
					DispatchLeaveTableSignal();
				}
			};
			gameEndPopup.greenButtonAction = HandleMeldTimeOut;
			gameEndPopup.Present();
		}

		public void DispatchLeaveTableSignal()
		{
			// Tournament tables leave by scene change instead of sending a leave request.
			if (gameModel.IsTournamentTable)
			{
				TournamentSceneManager.ChangeSceneToTournament();
			}
			else
			{
				leaveTableRequestSignal.Dispatch();
			}
		}

		private void HandleMeldTimeoutForNewGame()
		{
			if (gameModel.IsTournamentTable)
			{
				TournamentSceneManager.ChangeSceneToTournament();
			}
			else if (leaveTableReceivedBecauseOfNotEnoughChips)
			{
				SwitchToLobbyScreen(true);
			}
			else
			{
				EndGameResponse endGameResponse = GinCamera.GetParameter<EndGameResponse>("GAME_END");
				if (endGameResponse != null)
				{
					// Seconds left until the next game: nextGameTime minus whole seconds since
					// receipt minus one, floored at 0. Example: 10 with 4.6 s elapsed gives 10 - 4
					// - 1 = 5.
					int timeOut = endGameResponse.nextGameTime - (int)(DateTime.Now - endGameResponse.receiveTime).TotalSeconds - 1;
					gameModel.TableInfo.gameStartTime = Mathf.Max(0, timeOut);
				}
				SwitchToGameScreen();
			}
		}

		private void SwitchScreen()
		{
			// If another scene is already on top, only the chips flag is cleared, so it cannot
			// affect later rounds.
			if (!GinCamera.GetTopScene().IsMeld())
			{
				leaveTableReceivedBecauseOfNotEnoughChips = false;
				return;
			}

			if (gameModel.endGameResponse != null)
			{
				// An ended game's model state is cleared before leaving, so the next screen starts
				// fresh.
				gameModel.Reset();
			}

			if (gameModel.IsTournamentTable)
			{
				TournamentSceneManager.ChangeSceneToTournament();
			}
			else if (leaveTableReceivedBecauseOfNotEnoughChips)
			{
				SwitchToLobbyScreen(true);
			}
			else
			{
				SwitchToGameScreen();
			}
		}

		public void SwitchToGameScreen()
		{
			if (gameModel.IsTournamentTable)
			{
				TournamentSceneManager.ChangeSceneToTournament();
			}
			else
			{
				// Private and public tables open different game scenes, and the camera move is
				// supplied as the transition.
				SceneMeta.Type type = gameModel.TableInfo.isPrivate ? SceneMeta.Type.PRIVATE_GAME : SceneMeta.Type.PUBLIC_GAME;
				GinCamera.SetScene(type, null, MeldToGameTranslation);
			}
		}

		private IEnumerator MeldToGameTranslation(Camera directorCam, SceneMeta sceneMeta)
		{
			// No move is needed when the camera already matches the target.
			if (sceneMeta.IsTransformEquals(directorCam))
				yield break;

			// Running tweens on the main camera are stopped so they do not fight the lerp below.
			if (DOTween.IsTweening(GinCamera.MainCamera))
				DOTween.Kill(GinCamera.MainCamera);

			var camTransform = directorCam.transform;
			var fromPosition = camTransform.position;
			var fromRotation = camTransform.eulerAngles;
			var fromFov = directorCam.fieldOfView;

			// The camera moves only when the scene gives both position and rotation. Field of view
			// changes only when fov is also set.
			if (sceneMeta.rotation != null && sceneMeta.position != null)
			{
				Vector3 toRotation = sceneMeta.rotation.Value;
				Vector3 toPosition = sceneMeta.position.Value;
				float? toFov = sceneMeta.fov;

				PeakCoroutine translate = t =>
				{
					// Rotation follows cameraPositionCurve; position and field of view follow
					// cameraRotationCurve. Start values come from directorCam, but the writes go
					// to GinCamera.MainCamera.
					float rotT = view.cameraPositionCurve.Evaluate(t);
					float posT = view.cameraRotationCurve.Evaluate(t);
					GinCamera.MainCamera.transform.eulerAngles = Vector3.Lerp(fromRotation, toRotation, rotT);
					GinCamera.MainCamera.transform.position = Vector3.Lerp(fromPosition, toPosition, posT);
					if (toFov != null) GinCamera.MainCamera.fieldOfView = Mathf.Lerp(fromFov, toFov.Value, posT);
				};

				yield return ViewUtil.BaseCoroutine(translate, sceneMeta.duration);
			}
		}

		public void SwitchToLobbyScreen(bool notEnoughChips)
		{
			IDictionary<string, object> parameters = new Dictionary<string, object>();
			// The lobby receives the no-chips flag as the NO_CHIPS scene parameter.
			parameters.Add("NO_CHIPS", notEnoughChips);
			GinCamera.SetScene(SceneMeta.Type.LOBBY, parameters);
			leaveTableReceivedBecauseOfNotEnoughChips = false;
			if (notEnoughChips)
			{
				// The model is reset only when leaving for missing chips.
				gameModel.Reset();
			}
		}

		public void Reset()
		{
			// Stops the countdown so it cannot raise a timeout after the screen is left, then
			// dismisses any open end-of-game popup.
			if (countdownEnumerator != null)
			{
				StopCoroutine(countdownEnumerator);
				countdownEnumerator = null;
			}


			if (gameEndPopup != null)
			{
				gameEndPopup.Dismiss();
				gameEndPopup = null;
			}

			if (winPopup != null)
			{
				winPopup.Dismiss();
				winPopup = null;
			}
		}
	}
}
