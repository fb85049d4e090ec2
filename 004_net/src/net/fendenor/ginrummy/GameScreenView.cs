/*
 * Runs the gin rummy table as a scene view. The scene system calls its loading, loaded, shown,
 * unloading and unloaded hooks, and these build up and tear down the table, HUD, wheel panel,
 * tutorial and music for each scene type. Player input is passed on to the GameScreenMediator
 * stored by Init, so Init must run before any scene hook or button, because almost every path goes
 * through the mediator. Opponent plays and knocks from server responses are played out through the
 * Deck and Pile animations. The view shares a few fields across calls: the pick source that a
 * later throw or knock reuses, the card being knocked, and a flag that makes scaling run only
 * once. Activate and Deactivate attach and detach the mediator's listeners and the back-button
 * registration.
 */
using System;
using DG.Tweening;
using Facebook.MiniJSON;
using net.fendenor.gaminglib.bezier;
using net.fendenor.gaminglib.util;
using net.fendenor.gaminglib.audio;
using net.fendenor.ginrummy.director;
using net.fendenor.ginrummy.game;
using net.fendenor.ginrummy.tournament;
using net.fendenor.ginrummy.util;
using net.fendenor.gaminglib.logger;
using net.fendenor.ginrummy.wheeloffortune;
using net.fendenor.ginrummy.billing;
using net.fendenor.ginrummy.signals;
using strange.extensions.mediation.impl;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using UnityEngine.Assertions;
using TMPro;
using Wellezo.GinRummyPlus;

namespace net.fendenor.ginrummy
{
	public class GameScreenView : View, IHandListener, IGameScreenView, IBackButtonHandler, SceneListener
	{
		/// <summary>
		/// Reused by the click logger in Update and by SetDeadwoodValue. Each caller sets Length to
		/// 0 before appending, so no text is carried over and no new builder is allocated per call.
		/// </summary>
		private readonly System.Text.StringBuilder stringBuilder = new System.Text.StringBuilder();

		/// <summary>
		/// Key of the flag that SetGameScreen puts into the scene arguments.
		/// </summary>
		public const string IS_PRIVATE = "IsPrivate";

		/// <summary>
		/// Appended after the deadwood number by SetDeadwoodValue: " / 10" on knock tables, " / 0"
		/// on gin-only tables.
		/// </summary>
		private const string DEADWOOD_SUFFIX_KNOCK = " / 10";
		private const string DEADWOOD_SUFFIX_GIN = " / 0";

        public Vector3 OpponentPosition
        {
			get 
            {
                // A fixed world-space offset from this view's position: 7.7 units up and 0.15
                // forward.
                return transform.position + new Vector3(0, 7.7f, 0.15f);
            }
        }

		[Inject]
		public IAudioManager audioManager {get;set;}

		[Inject]
		public LeaveTableRequestSignal leaveTableRequestSignal { get; set; }

		[Inject]
		public GameModel gameModel { get; set; }

		[Inject]
		public SettingsModel settingsModel { get; set; }

		[Inject]
		public IPeakLogger logger { get; set; }

		[Inject]
		public ExclusiveOfferManager exclusiveOfferManager { get; set; }

		[Inject]
		public WheelOfFortuneButtonPressedSignal wheelOfFortuneButtonPressedSignal { get; set; }

		[Inject]
		public GiftSetTableVisibilitySignal GiftSetTableVisibilitySignal { get; set; }

		public Deck Deck
		{
			get { return deck; }
		}
		public Hand Hand {
            get { return hand; }
        }
		public Pile Pile
		{
			get { return pile; }
		}
		public TurnTimerScript Timer
		{
			get { return timer; }
		}
		public GameObject Shuffle
		{
			get {return shuffle;}
		}
        public GameScreenHUD HUD {
            get { return hud; }
        }

        public TableInfoView TableInfo {
            get { return tableInfo; }
        }

		public TournamentTableInfoView TournamentTableInfo {
			get { return tournamentTableInfo; }
		}

        public MeldCardContainer CardContainer {
            get { return cardContainer; }
        }

		public AnimationCurve CameraPositionCurve
		{
			get { return positionInterpolation; }
		}
		public AnimationCurve CameraRotationCurve
		{
			get { return rotationInterpolation; }
		}
		public WheelOfFortunePanel WheelPanel
		{
			get {return wheelPanel;}
		}
		public WheelOfFortunePanelButton WheelPanelButton
		{
			get {return wheelPanelButton;}
		}
		public WheelOfFortunePopupNotification WheelPopupNotification
		{
			get {return wheelPopupNotification;}
		}
		public HowToPlayManager HowToPlayManager
		{
			get {return howToPlayManager;}
		}

		public DeadwoodPanel DeadwoodPanel {
			get { return deadwoodPanel; }
		}

		private WinStreakRecoverPanel _winStreakRecoverPanel;
		public WinStreakRecoverPanel WinStreakRecoverPanel
		{
			get
			{
				// Unity's overloaded == also treats a destroyed component as null, so a destroyed
				// panel is looked up again by tag on the next access.
				if (_winStreakRecoverPanel == null)
				{
					_winStreakRecoverPanel = GameObject.FindWithTag(WinStreakRecoverPanel.TAG).GetComponent<WinStreakRecoverPanel>();
				}

				return _winStreakRecoverPanel;
			}
		}

		public static void SetGameScreen(bool isPrivate)
		{
			// The scene type and the IS_PRIVATE argument both come from the same flag, so the
			// receiving scene can read privacy from either one.
			SceneMeta.Type sceneType = isPrivate ? SceneMeta.Type.PRIVATE_GAME : SceneMeta.Type.PUBLIC_GAME;
			var args = new Dictionary<string, object>()
			{
				{IS_PRIVATE, isPrivate}
			};
			GinCamera.SetScene(sceneType, args);
		}

		private void SetDistanceAndScale(Transform transform)
		{
			// Both steps multiply the transform's current values, so running them twice on one
			// transform compounds the change. PositionGameElementsOnce guards against that.
			SetXDistance(transform);
			SetScale(transform);
		}

		private void SetXDistance(Transform transform)
		{
			// The x offset is scaled by the raw ratio with no clamp. With ratio 0.8, an element at
			// x = 5 moves to x = 4; with ratio 1.2 it moves to x = 6.
			var horizontalRatio = ViewUtil.GetScreenSizeRatio();

            Vector3 localPosition = transform.localPosition;
			transform.localPosition = new Vector3(horizontalRatio * localPosition.x, localPosition.y, localPosition.z);
		}

		private void SetScale(Transform transform)
		{
			var horizontalRatio = ViewUtil.GetScreenSizeRatio();
			// Clamped at 1, so elements shrink on narrow screens but never grow. Ratio 0.8 turns
			// scale (1,1,1) into (0.8,0.8,0.8); ratio 1.2 leaves it unchanged.
			horizontalRatio = Mathf.Min(horizontalRatio, 1);

			Vector3 localScale = transform.localScale;
			transform.localScale = new Vector3(localScale.x * horizontalRatio, localScale.y * horizontalRatio, localScale.z * horizontalRatio);
		}

		public void SceneLoading(SceneMeta.Type type)
		{
			// Only meld and chest scenes, which open over the table, fade it out and hide the
			// action buttons. Any other type does nothing here.
			if (type.IsMeld() || type.IsChest())
			{
				FadeOut();
				HideKnockButton();
				HidePassButton();
                HideGinButton();
				return;
			}
		}

		/// <summary>
		/// The branches are checked separately, so a type that matches more than one of them runs
		/// each matching branch.
		/// </summary>
		public void SceneLoaded(SceneMeta.Type type, float sceneLoadDuration)
		{
			if (type.IsMeld())
			{
				audioManager.StopMusic("Game music");
				shuffle.gameObject.SetActive(false);
				mediator.notificationManager.RemoveNotificationsWithId(Notification.NotificationId.YourTurn);
			}

            if (type.IsGame())
            {
				// Card.StaticInitialize gets this view before any card logic on the table runs.
				Card.StaticInitialize(this);

                // SceneUnloading removes this handler for game scenes. The add and the remove must
                // stay paired, or the handler is added again on the next game load and runs twice
                // per deadwood change.
                gameModel.OnDeadwoodValueChange += mediator.OnDeadwoodValueChange;

                bool isPrivate = type == SceneMeta.Type.PRIVATE_GAME;

				UpdateTableLogo();

				UpdateCarpetMaterial();

                PositionGameElementsOnce(isPrivate);

                mediator.questEventResponse = gameModel.questEventResponse;
            }

			if (type.IsBuyCoins())
			{
				HUD.HideBottomPanel(false);
			}

            if (type.IsLobby())
            {
                // Back in the lobby, any coin animation kept from a meld scene is dropped, so it
                // cannot play on a later table.
                mediator.retainedCoinAnimation = null;
            }
		}

		public void SceneShown(SceneMeta.Type type)
		{
            // The previous scene decides how much setup is needed. Coming back from inbox,
            // buy-coins or chest overlays skips the full table rebuild below, because those scenes
            // leave the table in place.
            SceneMeta.Type sceneType = GinCamera.GetPreviousScene();

        	if (type.IsGame() && !sceneType.IsInbox() && !sceneType.IsBuyCoins() && !sceneType.IsChest())
			{
				GiftSetTableVisibilitySignal.Dispatch(true);

				wheelPanelButton.gameObject.SetActive(mediator.ShouldShowWheelButton());

				mediator.ShowQuestEventComponentsOverPopup();

                ShowWinStreakMeterOrScoreButton();

                cardContainer.gameObject.SetActive(true);

				FadeIn();

                hud.PositionUIElements();

				if (gameModel.IsTournamentTable) {
					tournamentTableInfo.gameObject.SetActive(true);
					tableInfo.gameObject.SetActive(false);
					tournamentTableInfo.UpdateTableInfo ();
				} else {
					tournamentTableInfo.gameObject.SetActive(false);
					tableInfo.gameObject.SetActive(true);
					tableInfo.UpdateTableInfo ();
				}
				hud.opponentPlayerView.UpdateOpponent(true);

                if (gameModel.questEventResponse != null && gameModel.questEventResponse.isSuccess() ) {
                    WheelPanelButton.SetQuestComplete(gameModel.questEventResponse.CompleteFreeSpinQuestCount, gameModel.questEventResponse.CompleteBoostSpinQuestCount, false);
                }


				SetTableContentVisibility(true);

                // The retained coin animation plays only when returning from a meld scene and one
                // has been stored. In every other case the profile is refreshed with 0.
                if (mediator.retainedCoinAnimation == null || !sceneType.IsMeld())
                {
                    hud.profileView.UpdateProfile(0);
                }
                else
                {
                    mediator.retainedCoinAnimation();
                }

				// The hand is initialised before the mediator's reconnection step, which may place
				// cards into it.
				hand.Initialize();
				mediator.InitializeAfterReconnectionIfNecessary();

                if (!gameModel.IsGameInProgress())
                {
                    // With no game running, the opponent view opens at once with a zero argument.
                    // The Invoke below closes it three seconds later in either case.
                    hud.opponentPlayerView.Open(0f);
				}

				SetInboxCount(mediator.userModel.unreadMessages);

				if (gameModel.isTutorialActive)
				{
					tutorialView.gameObject.SetActive(true);
					tutorialView.StartTutorial();
				}
				else
				{
					tutorialView.gameObject.SetActive(false);
				}

				if (!gameModel.isTutorialActive)
				{
					audioManager.PlayMusic("Game music");
				}

				// Invoke looks the method up by its string name, so renaming CloseOpponentView
				// would silently stop this delayed close.
				Invoke("CloseOpponentView", 3);
				// Coming straight from the lobby, no game start popup is shown here.
				if (!sceneType.IsLobby())
				{
					mediator.ShowGameStartPopup();
				}

				SetStPatrickObject (type == SceneMeta.Type.PRIVATE_GAME);
			}
			
			if (type.IsMeld())
			{
				Reset();
			}

			if (type.IsLobby())
			{
				chatPanelView.CloseImmediate();
				buyCoinsWidget.CloseImmediate();
			}

            // Handles returning from a buy-coins screen opened from chat between games. If no game
            // is in progress and no round or end result is pending, the start popup is offered
            // again.
            if (sceneType.IsBuyCoins() && BuyCoinsView.buyCoinsViewTriggeredBy.Equals("Chat") && !gameModel.IsGameInProgress() && gameModel.roundFinishResponse == null && gameModel.endGameResponse == null)
            {
                mediator.ShowGameStartPopup();
            }

			if (type.IsGame())
			{
                CheckForWinStreakRecover();
				CheckForUnclaimedChests();

				if (sceneType.IsChest())
				{
					mediator.CheckAutoSortRewardNotification();
					mediator.CheckChatRewardNotification();
				}
            }

            // Runs for every shown scene type. The inbox dot stays on until the user has checked
            // messages at least once.
            if (!InboxMessageModel.DidUserCheckMessagesOnce())
            { 
				inboxMessageIndicator.SetActive(true);
            }
			else
			{
				inboxMessageIndicator.SetActive(false);
			}
		}


		private void CheckForUnclaimedChests()
		{
			// A null list means there is nothing to claim. A non-null list, even an empty one, is
			// cleared in the model, and then the chest panel is redrawn.
			List<UnclaimedChest> unclaimedChests = mediator.ChestModel.GetUnclaimedChestsSorted();

			if (unclaimedChests == null)
			{
				return;
			}

			mediator.ChestModel.ClearUnclaimedChests();
			chestPanelView.UpdateChests();
		}

        private void CheckForWinStreakRecover()
        {
            if (!mediator.userModel.HasWinStreakRecoverChance)
            {
                return;
            }

			// Hides the wheel popup notification when it is showing, so the recover panel is not
			// shown on top of it.
			if (WheelPopupNotification.gameObject.activeInHierarchy)
			{
				logger.I("Disabling WoF notification because of WinStreakRecoverPanel.");
				WheelPopupNotification.gameObject.SetActive(false);
			}

			WinStreakRecoverPanel.Show();
        }

		private void PositionGameElementsOnce(bool isPrivate)
		{
			// Private tables sit at (-35, 0, -35) and public ones at the origin. This is set on
			// every call because the table moves between the two table kinds.
			transform.localPosition = isPrivate ? new Vector3(-35f, 0f, -35f) : Vector3.zero;

			// The world canvas follows the table's x and z but keeps its own height.
			worldCanvas.localPosition = new Vector3(transform.localPosition.x, worldCanvas.localPosition.y, transform.localPosition.z);

			// Scaling runs only on the first game load. SetDistanceAndScale multiplies the current
			// values, so repeating it would shrink and shift the elements further each time.
			if (elementsPositioned)
			{
				return;
			}

			SetDistanceAndScale(timer.transform);
			SetDistanceAndScale(pile.transform);
			SetDistanceAndScale(deck.transform);
			SetDistanceAndScale(tableInfo.transform);
			SetDistanceAndScale(tournamentTableInfo.transform);
			SetDistanceAndScale(logo.transform);

			elementsPositioned = true;
		}

		private void UpdateTableLogo()
		{
			RectTransform logoRectTransform = logo.GetComponent<RectTransform>();
            // Each logo sprite gets its own fixed size: 240×249 for tournament tables and 251×161
            // for normal ones.
            if (gameModel.IsTournamentTable)
            {
				logo.sprite = logoTournament;
				logoRectTransform.sizeDelta = new Vector2(240, 249);
            }
            else
            {
				logo.sprite = logoNormal;
				logoRectTransform.sizeDelta = new Vector2(251, 161);
            }
		}

		private void UpdateCarpetMaterial()
		{
			GameObject carpetObject = GameObject.FindGameObjectWithTag("Carpet");
			// If no object carries the Carpet tag, the material is left unchanged.
			if (carpetObject == null)
			{
				return;
			}
			MeshRenderer meshRenderer = carpetObject.GetComponent<MeshRenderer>();

			meshRenderer.material = gameModel.IsTournamentTable ?
				carpetMaterialTournament : carpetMaterialDefault;
		}

		private float updateTimer;
		private void Update()
		{
            // The timer grows every frame and is reset only when a click is logged. This throttles
            // logging to clicks more than 0.2 s after the last logged one.
            updateTimer += Time.deltaTime;
			if (gameModel.shouldLogClicks && Input.GetMouseButtonDown(0) && updateTimer > 0.2f)
			{
				updateTimer = 0;
				PointerEventData pointerEventData = new PointerEventData(EventSystem.current);
				pointerEventData.position = Input.mousePosition;
				var raycastResults = new List<RaycastResult> ();
				// Each hit is written as "(grandparent->parent)name", or "(parent)name", or just
				// "name", and hits are joined with "->" in raycast order. For example, a Button
				// under Panel under Canvas gives "(Canvas->Panel)Button".
				EventSystem.current.RaycastAll (pointerEventData, raycastResults);
				if(raycastResults.Count > 0) {
					stringBuilder.Length = 0;
					for (int i = 0; i < raycastResults.Count; i++) {
						var go = raycastResults[i];
						if (stringBuilder.Length != 0) {
							stringBuilder.Append("->");
						}
						if (go.gameObject != null) {
							if (go.gameObject.transform.parent != null) {
								stringBuilder.Append("(");
								if (go.gameObject.transform.parent.parent != null) {
									stringBuilder.Append(go.gameObject.transform.parent.parent.name);
									stringBuilder.Append("->");
								}
								stringBuilder.Append(go.gameObject.transform.parent.name);
								stringBuilder.Append(")");
							}
							stringBuilder.Append(go.gameObject.name);
						}
						else {
							stringBuilder.Append("NULL");
						}
					}
					logger.I(stringBuilder.ToString());

				} else {
					logger.I("No raycast result found.");
				}
			}
		}

		public void SceneUnloading(SceneMeta.Type type)
		{
            // Reverses what SceneLoaded and SceneShown set up for a game scene: the deadwood
            // handler, the tutorial, the fade, the wheel panel and the gift visibility.
            if (type.IsGame())
            {
                gameModel.OnDeadwoodValueChange -= mediator.OnDeadwoodValueChange;

                tutorialView.gameObject.SetActive(false);
				FadeOut();
				wheelPanel.CloseButtonPressed(false);

                hud.HideGameFinishTypeView();
				mediator.ResetQuestEventComponentsOverPopup();
				GiftSetTableVisibilitySignal.Dispatch(false);
			}

            if (type.IsMeld())
            {
                cardContainer.Reset();

				hud.opponentPlayerView.UpdateOpponent(true);
			}

            // Leaving a chest scene fades the table back in, undoing the fade-out from
            // SceneLoading.
            if (type.IsChest()) {
                FadeIn();
            }

		}

		public void SceneUnloaded(SceneMeta.Type type)
		{
			// After a meld scene, the table info is refreshed and any open challenge panel is
			// closed.
			if (type.IsMeld())
			{
				tableInfo.UpdateTableInfo();
                HideChallengeTabs();
            }

			if (type.IsBuyCoins())
			{
				HUD.ShowBottomPanel();
			}
		}

		public void Init(GameScreenMediator mediator)
		{
			this.mediator = mediator;
		}
		/// <summary>
		/// Called directly by StartShuffle when there is no animation. The deal callback first
		/// tells the mediator, then sorts the hand (auto-sort or grouping) unless the tutorial is
		/// active, and always notifies the tutorial last.
		/// </summary>
		public void OnShuffleEnd(bool animate = true)
		{
			HUD.ShowGameFinishTypeView(gameModel.TableInfo.isOnlyGin);
			shuffle.SetActive(false);
			deck.SetVisibility(true);
			deck.gameObject.SetActive(true);
			hand.ResetHand();
			deck.StartDealing(() =>
			                  {
				mediator.OnShuffleAndCardDealAnimationsFinished();
											if (!gameModel.isTutorialActive)
												{
													if (settingsModel.AutoSortOn)
													{
														hand.AutoSortCards();
													}
													else
													{
														mediator.GroupButtonPressed();
													}
												}
												tutorialView.CardDealFinished();
											}, animate);
		}

		public void SetDeadwoodValue(int deadwoodValue)
		{
			stringBuilder.Length = 0;
			stringBuilder.Append(deadwoodValue);
            // A null TableInfo falls back to the knock suffix. For example, 7 on a knock table
            // reads "7 / 10" and on a gin-only table "7 / 0".
            if (gameModel.TableInfo != null && gameModel.TableInfo.isOnlyGin)
            {
				stringBuilder.Append(DEADWOOD_SUFFIX_GIN);
            }
            else
            {
				stringBuilder.Append(DEADWOOD_SUFFIX_KNOCK);
            }
			hud.deadwood.text = stringBuilder.ToString();
		}

		public void Run()
		{
			// The mediator gets the chosen sort mode first and the generic sort press second, then
			// the tutorial hears about the button.
			mediator.RunButtonPressed();
		    mediator.SortButtonPressed();
			tutorialView.RunButtonPressed();
		}

		public void Group()
		{
			mediator.GroupButtonPressed();
            mediator.SortButtonPressed();
			tutorialView.GroupButtonPressed();
	    }

		public void PrintHand()
		{
			string handDump = string.Empty;
			// Cards are separated by tabs. A null slot concatenates as an empty string, which
			// leaves an empty field.
			Array.ForEach(hand.cards, card => handDump += card + "\t");
			Debug.Log(handDump);
		}

        public void Knock()
        {
			// Excludes the unthrowable card, which CardPick sets to a card taken from the pile
			// this turn. The discard reuses the source stored by the last CardPick.
			Card highestDeadwood = hand.GetHighestDeadwood(mediator.gameModel.unthrowable);

			if (!gameModel.isTutorialActive)
            {
				mediator.Play(highestDeadwood, (int)source, true);
            }

			tutorialView.GinButtonPressed();

            HideGinButton();
            HideKnockButton();
        }

		public void OnPlayerKnock(PlayResponse playerKnockResponse, Action callback)
		{
            // A batched response with a callback skips all animation and runs the callback at
            // once.
            if (playerKnockResponse.inBatch && callback != null)
            {
                callback();
                return;
            }

            mediator.ReleaseSelectedCardAndDisableAllCards(5f);

			// The card is kept in the knockCard field until the chain finishes, so
			// RecoverFromKnock can stop its animations if the knock is cut short.
			knockCard = hand.FindCardByRawIndex(playerKnockResponse.throwCard);

            if (knockCard != null)
			{
				stPatricksClover.SetActive(false);
				hud.HideGameFinishTypeView();
				hud.HideBottomPanel(true);

				hand.KnockCard(knockCard, () =>
                {
                    pile.Burst();
                    hand.TenCardRotation();
					GinCamera.MainCamera.GetComponent<GinCamera>().Shake();
					// The sequence is: knock animation, then burst, hand rotation and camera
					// shake, then one second of delay, then the callback, and finally knockCard is
					// cleared.
					CoroutineChain chain = CoroutineChain.StartChain(mediator.coroutineRunner).Delay(1f).Add(callback);
					chain.onFinish += () => knockCard = null;
					chain.Start();
                });
			}
		}

		private Card knockCard;
		public void OnOpponentKnock(PlayResponse opponentKnockResponse, Action callback)
		{
			if (opponentKnockResponse.inBatch && callback != null)
			{
				callback();
				return;
			}

			// Runs after the opponent's knock card lands: the pile bursts, the camera shakes, and
			// the callback runs one second later.
			Action knockCallback = () =>
			{
				Pile.Burst();
				GinCamera.MainCamera.GetComponent<GinCamera>().Shake();
				CoroutineChain.StartChain(mediator.coroutineRunner).Delay(1f).Add(callback).Start();
			};

			stPatricksClover.SetActive(false);
			hud.HideGameFinishTypeView();
            hud.HideBottomPanel(true);

			Action act = () => Deck.OpponentKnock(opponentKnockResponse.throwCard, knockCallback, !opponentKnockResponse.inBatch);

			// The opponent first picks from whichever source the response names, and then knocks
			// with the thrown card. The pick is delayed by 0.25.
			if (opponentKnockResponse.from == (int)CardSource.DECK)
			{
				Deck.OpponentPick(0.25f, act, !opponentKnockResponse.inBatch);
			}
			else
			{
				Pile.OpponentPick(0.25f, act, !opponentKnockResponse.inBatch);
			}
		}

		public void RecoverFromKnock()
		{
			if (knockCard != null)
			{
				knockCard.StopAllAnimations();
			}
			// Stops any knock or deal coroutines still running on the deck and pile before the
			// camera is restored.
			deck.StopAllCoroutines();
			pile.StopAllCoroutines();
			knockCard = null;
			knockLens.gameObject.SetActive(false);
			// Restores the camera's field of view, position and rotation from the top scene's
			// metadata, but only the values that the metadata defines.
			SceneMeta initalSceneMeta = GinCamera.GetSceneMeta(GinCamera.GetTopScene());
            if (initalSceneMeta != null)
            {
				if (initalSceneMeta.fov != null)
				{
					GinCamera.MainCamera.fieldOfView = initalSceneMeta.fov.Value;
				}
				if (initalSceneMeta.position != null)
				{
					GinCamera.MainCamera.transform.position = initalSceneMeta.position.Value;
				}
				if (initalSceneMeta.rotation != null)
				{
					GinCamera.MainCamera.transform.eulerAngles = initalSceneMeta.rotation.Value;
				}
			}
			Reset();
		}

        public void MockKnock(bool gin)
		{
			// Deadwood is set to 0 for gin and to 11 otherwise. The knocking card is the one just
			// before the hand's first empty slot.
			gameModel.DeadwoodValue = gin ? 0 : 11;
			Card knockingCard = hand.cards[hand.FindIndex(null) - 1];
			if (knockingCard != null)
			{
				hand.KnockCard(knockingCard, () =>
				{
					pile.Burst();
					hand.TenCardRotation();
					GinCamera.MainCamera.GetComponent<GinCamera>().Shake();
				});
			}
		}

		public void FlyingCoins()
		{
			hud.coinFlyerController.StartAnimation();
		}

		public void WigglePile()
		{
			if (pile.isWiggling)
			{
				pile.StopWiggling();
			}
			else
			{
				pile.StartWiggling();
			}
		}
		public bool IsInSet(Card card)
		{
			// A card counts as in a set when the sorter gives it any set type other than NONE.
			return hand.CardSorter.GetSetType(card) != Set.Type.NONE;
		}


		public void MenuButtonPressed()
		{
			// Each of these three buttons closes the other popups first, so at most one of the
			// score, menu and time bonus popups is open at a time.
			hud.scorePopup.ClosePopup();
			hud.timeBonusView.popup.ClosePopup();
			hud.menuPopup.TogglePopup();
		}

		public void ScoreButtonPressed()
		{
			hud.menuPopup.ClosePopup();
            hud.timeBonusView.popup.ClosePopup();
			hud.scorePopup.TogglePopup();
		}

		public void TimeBonusButtonPressed()
		{
			hud.scorePopup.ClosePopup();
			hud.menuPopup.ClosePopup();
            hud.timeBonusView.CollectButtonPressed();
		}

		public void PassButtonPressed()
		{
			mediator.Pass();
			tutorialView.PassButtonPressed();
			HidePassButton();
			audioManager.PlaySfx("Pass button voice");
		}

		public void WheelButtonPressed()
		{
            // Three cases. If the popup notification is visible, it closes first and the panel
            // opens in the close callback. With no pending message, the panel opens directly. With
            // a message, that message is shown as a quest notification and the panel stays shut.
            // The press signal is sent in every case.
            if (WheelPopupNotification.gameObject.activeInHierarchy)
            {
                wheelPopupNotification.Close(() =>
                {
                    wheelPanel.Open();
                });
            }
			else if (String.IsNullOrEmpty(wheelPanelButton.notificationMessage))
			{
				wheelPanel.Open();
			}
			else
			{
				mediator.notificationManager.ShowNotification(wheelPanelButton.notificationMessage, 10, Notification.NotificationId.QuestEvent);
			}

			wheelOfFortuneButtonPressedSignal.Dispatch();
		}

		public void RivalPassedTest()
		{
			RivalPassed(() => {});
		}

		public void RivalPassed(Action animationCompleted, bool tutorial = false)
		{
			// When a chest scene is on top, the banner is skipped and the callback runs at once.
			if (GinCamera.GetTopScene().IsChest()) {
				if (animationCompleted != null)
				{
					animationCompleted();
				}
				return;
			}

			audioManager.PlaySfx("Rival passed");
			var size = rivalPassed.GetComponentInParent<Canvas>().GetComponent<RectTransform>().sizeDelta;
			Vector3 viewport = GinCamera.MainCamera.WorldToViewportPoint(hud.opponentPlayerView.transform.position);
			// Viewport coordinates in the 0 to 1 range become canvas coordinates centred on the
			// middle. For example, viewport (0.5, 0.8) on a 1080×1920 canvas gives (0, 576).
			Vector3 localPosition = new Vector2(viewport.x * size.x, viewport.y * size.y) - size * 0.5f;
			rivalPassed.rectTransform.anchoredPosition = localPosition;
			rivalPassed.rectTransform.localScale = Vector3.zero;
			rivalPassed.color = rivalPassed.color.GetColorWithAlpha(0);
			// The banner starts invisible at zero scale. It fades in while moving 110 units lower,
			// grows to full size, holds for one second, fades out, collapses, hides, and then the
			// callback runs.
			CoroutineChain.StartChain (mediator.coroutineRunner).
				Add(() => 
		    {
				rivalPassed.gameObject.SetActive(true);
			})
				.Parallel(ViewUtil.FadeCoroutine(rivalPassed.gameObject, 0, 1, 0.5f))
				.Parallel(ViewUtil.MoveCoroutine(rivalPassed.gameObject, new Vector3(0, rivalPassed.rectTransform.anchoredPosition.y - 110, 0), 0.5f))
				.Add(ViewUtil.ScaleCoroutine(rivalPassed.gameObject, Vector3.one, 0.5f))
				.Delay(1)
				.Add(ViewUtil.FadeCoroutine(rivalPassed.gameObject, 1, 0, 0.5f))
				.Add(ViewUtil.ScaleCoroutine(rivalPassed.gameObject, Vector3.zero, 0))
				.Add(() =>
				{
					rivalPassed.gameObject.SetActive(false);
				})
				.Add (()=>
				       {
					if (animationCompleted != null)
					{
						animationCompleted();
					}
				})
				.Start ();
		}

		/// <summary>
		/// Returns the table to an idle state. SceneShown calls it when a meld scene shows, and
		/// RecoverFromKnock calls it last.
		/// </summary>
		public void Reset()
		{
			shuffle.SetActive(false);
			// Dealing is stopped only while it is running. StartShuffle sets the IsDealing flag.
			if (deck.IsDealing)
			{
				deck.StopDealing();
			}
			ResetCardListeners();
			deck.SetVisibility(false);
			timer.SetVisibility(false);
			HidePassButton();
			HideKnockButton();
            HideGinButton();
			SetDeadwoodValue(0);
			HUD.coinFlyerController.StopAnimation();
            knockLens.gameObject.SetActive(false);
            WinStreakRecoverPanel.SlideToClose();
		}

        public Card[] GetPlayerCards()
        {
            // Non-null cards are packed to the front of a ten-slot array, leaving the trailing
            // slots null. For example, hand [A, null, B] gives [A, B, null, …].
            Card[] cards = new Card[10];
            int i = 0;
            foreach (Card card in hand.cards)
            {
                if (card != null)
                {
                    cards[i++] = card;
                }
            }
            return cards;
        }

		public void ResetCardListeners()
		{
			deck.Reset();
			pile.Reset();
			hand.ResetHand();
		}

		private void SetTableContentVisibility(bool visible)
		{
			hand.gameObject.SetActive(visible);
			pile.gameObject.SetActive(visible);
			deck.gameObject.SetActive(visible);
            timer.gameObject.SetActive(visible);
		}

		public Card GetHighestDeadwood(Card unthrowableCard = null)
		{
			return hand.GetHighestDeadwood(unthrowableCard);
		}

        public void StartShuffle(bool animate = true)
        {
            // IsDealing is set before the animation, so a Reset during the shuffle stops the deal.
            pile.Reset();
            deck.Reset();
            deck.IsDealing = true;

			if (animate)
			{
				// Invoke finds PlayShuffleSound by name with a 0.02 s delay. Playing the animator
				// from normalised time 0 restarts the shuffle even if it was already playing.
				Invoke("PlayShuffleSound", 0.02f);
				shuffle.GetComponent<Animator>().Play("Shuffle", -1, 0);
			}
			else
			{
				OnShuffleEnd(false);
			}
        }

		private void PlayShuffleSound()
		{
			audioManager.PlaySfx("Shuffle cards");
		}

		public void UpdateStackCount(int count)
		{
			deck.UpdateStackCount(count);
		}

		public void ShowKnockButton(int knockValue)
		{
			// TextMeshPro fills {0} with the number, so a knock value of 7 reads "KNOCK", "FOR",
			// "7" on three lines. Passing true also finds the label when it is inactive.
			hud.knockButton.GetComponentInChildren<TextMeshProUGUI>(true).SetText("KNOCK\nFOR\n{0}", knockValue);
			hud.knockButton.Show();
		}

		public void OpponentPlay(PlayResponse opponentPlayResponse)
		{
            // A null response only re-enables input, using the card currently on top of the pile.
            if (opponentPlayResponse == null)
            {
                EnableDeckAndPile(pile.GetTopCardRawIndex());
                return;
            }

			Action throwCallback = () =>
			{
				// The thrown card becomes the pile card that is enabled for the player. Then the
				// mediator and the tutorial learn that the opponent's play has finished.
				EnableDeckAndPile(opponentPlayResponse.throwCard);
				opponentPlayResponse = null;
				mediator.OpponentPlayAnimationFinished();
				tutorialView.OpponentPlayFinished();
			};

			Action act = () => Deck.OpponentThrow(opponentPlayResponse.throwCard, !opponentPlayResponse.inBatch, throwCallback);

			if (opponentPlayResponse.from == (int)CardSource.DECK)
			{
				Deck.OpponentPick(0.25f, act, !opponentPlayResponse.inBatch);
			}
			else
			{
				Pile.OpponentPick(0.25f, act, !opponentPlayResponse.inBatch);
			}
		}

		public void HideKnockButton()
		{
			hud.knockButton.Hide();
		}
		public void ShowPassButton()
		{
			hud.passButton.Show();
		}
		public void HidePassButton()
		{
			hud.passButton.Hide();
		}
        public void ShowGinButton()
		{
			logger.I("ShowGinButton");
			hud.ginButton.Show();
		}
        public void HideGinButton()
		{
			hud.ginButton.Hide();
		}

		public void EnableDeckAndPile(int rawIndex)
		{
			// Unity's == null is also true for destroyed objects, so a torn-down deck or pile is
			// skipped.
			if (pile != null)
			{
				pile.Enable(rawIndex);
			}
			if (deck != null)
			{
				deck.Enable();
			}
		}

		public void DisableDeckAndPile()
		{
			if (pile != null)
			{
				pile.Disable();
			}
			if (deck != null)
			{
				deck.Disable();
			}
		}

		public void EnableSortButtons()
		{
			// Sort buttons become usable only while auto-sort is off. Disabling works regardless
			// of that setting.
			if (deadwoodPanel != null && !settingsModel.AutoSortOn)
			{
				deadwoodPanel.SetButtonsInteractable(true);
			}
		}

		public void DisableSortButtons()
		{
			if (deadwoodPanel != null)
			{
				deadwoodPanel.SetButtonsInteractable(false);
			}
		}

		public void CloseOpponentView()
		{
			hud.opponentPlayerView.Close();
		}

		public void SetInboxCount(int count)
		{
			// The menu badge adds both offer counts to the unread messages. For example, 2 unread,
			// 1 offer and 1 unlock offer show 4.
			count += exclusiveOfferManager.OfferCount + exclusiveOfferManager.UnlockOfferCount;
			hud.menuPopup.menuButtonCount.Count = count;
		}

		public void HandleBackButton()
		{
			// The tutorial gets the back press first, then the challenge panel. Only if neither
			// handles it is a leave-table request sent.
			if (tutorialView.HandleBackButton())
			{
				logger.D("Back button handled by tutorial view.");
				return;
			}

			if (!challengePanel.HandleBackButtonPress())
			{
				leaveTableRequestSignal.Dispatch();	
			}
		}

		public void HideChallengeTabs()
		{
			if (challengePanel.isActiveAndEnabled)
			{
				challengePanel.Hide(true);
			}
		}

		public void OpenChallengeTabs(List<ChallengeUser> players, List<ChallengeUser> friends, bool isSearchFriendEnabled)
		{
			challengePanel.Show();
			challengePanel.SetSearchFriendEnable(isSearchFriendEnabled);
			challengePanel.SetPlayers(players, isSearchFriendEnabled);
			challengePanel.SetFriends(friends);

			bool friendsListContainsAvailableFriend = friends.Exists(f => f.CanChallenge);
			// The Friends tab opens first only on a private table where at least one friend can be
			// challenged. Every other case opens the Players tab.
			if (gameModel.TableInfo.isPrivate && friends.Count > 0 && friendsListContainsAvailableFriend)
			{
				challengePanel.SelectTab(ChallengePanelController.ChallengeType.Friends);
			}
			else 
			{
				challengePanel.SelectTab(ChallengePanelController.ChallengeType.Players);
			}
		}

        public void ShowWinStreakMeterOrScoreButton()
        {
			// Exactly one of the win streak meter and the score button ends up active. The meter
			// needs loaded chests, chest access, a finished chest tutorial, a non-tournament table
			// and no game tutorial.
			bool shouldShow = 
                mediator.ChestModel.UserChests != null && 
                mediator.userModel.CanSeeChests && 
                !mediator.ChestModel.ShouldShowTutorial &&
                !gameModel.IsTournamentTable &&
				!gameModel.isTutorialActive;

            if (shouldShow)
            {
				ScoreButton.SetActive(false);
                winStreakMeter.gameObject.SetActive(true);
                winStreakMeter.Show();
				// On the first round, the meter's info text is toggled.
				if (gameModel.IsFirstRound())
				{
					winStreakMeter.ToggleInfoTextVisibility();
				}
            }
            else
            {
                ScoreButton.SetActive(true);
                winStreakMeter.gameObject.SetActive(false);
            }
        }

		public void OpenChest(ChestOpenResponse response)
		{
			var sceneArgs = new Dictionary<string, object>()
			{
				{"ChestOpenResponse", response}
			};

			// The chest scene is added on top with GinCamera.AddScene, and the response is passed
			// under the "ChestOpenResponse" key. SceneShown later treats a return from a chest as
			// a return from an overlay.
			GinCamera.AddScene(SceneMeta.Type.CHEST, sceneArgs);
		}

		public void CardThrow(Card card)
		{
            if (!gameModel.isTutorialActive)
            {
				// The play call reuses the source saved by the last CardPick.
				mediator.Play(card, (int)source);
			}
			tutorialView.ThrowCard();
		}
        public void CardPick(Card card, CardSource source)
        {
            if (source == CardSource.DECK)
            {
                // The displayed stack drops by one from the model's count, for example from 31 to
                // 30, before the model itself changes.
                UpdateStackCount(mediator.gameModel.deck.stackCount - 1);
            }

            if (source == CardSource.PILE)
            {
                // A card picked from the pile becomes unthrowable, which Knock respects. A card
                // drawn from the deck clears that mark and is recorded as this turn's deck pick.
                mediator.gameModel.unthrowable = card;
            }

			else if (source == CardSource.DECK)
			{
				mediator.gameModel.unthrowable = null;
				mediator.gameModel.pickedCardFromDeck = card;
			}

			this.source = source;
            mediator.PickCard(card, (int)source);

			tutorialView.PickCard(card);
		}

		private void FadeIn()
		{
			// Canvases are switched on here because other paths may have deactivated them. FadeOut
			// itself leaves them active.
			for (var i = 0; i < _canvases.Length; i++)
			{
				_canvases[i].gameObject.SetActive(true);
			}

            for (var i = 0; i < _canvasGroups.Length; i++)
			{
				// DOComplete finishes any running tween on the group first, so a fade-in started
				// mid fade-out does not fight the older tween.
				_canvasGroups[i].DOComplete();
				_canvasGroups[i].blocksRaycasts = true;
				_canvasGroups[i].DOFade(1f, 0.5f);
			}

			logo.DOColor(logo.color.GetColorWithAlpha(.5f), 0.5f);

			tableInfo.FadeIn(.5f);
			tournamentTableInfo.FadeIn(.5f);
		}

        private void FadeOut()
        {
			for (var i = 0; i < _canvasGroups.Length; i++)
            {
				_canvasGroups[i].DOComplete();
                // Raycasts are blocked immediately, so the table takes no input during or after
                // the 0.35 s fade.
                _canvasGroups[i].blocksRaycasts = false;
                _canvasGroups[i].DOFade(0f, 0.35f);
			}

			logo.DOColor(logo.color.GetColorWithAlpha(.0f), 0.5f);

			tableInfo.FadeOut(.5f);
			tournamentTableInfo.FadeOut(.5f);
		}

		public void Activate()
		{
			mediator.isGameStartPopupPresented = false;
			mediator.AddListeners();
			// Removes any earlier registration before adding this view again.
			backButtonHandler.Unregister(this);
			backButtonHandler.Register(this);
		}

		public void Deactivate()
		{
			mediator.RemoveListeners();
			mediator.isGameStartPopupPresented = false;
			backButtonHandler.Unregister(this);
		}

		protected override void OnDestroy()
		{
			base.OnDestroy();

			// Destroying the view detaches the mediator's listeners and the back-button
			// registration, just as Deactivate does.
			Deactivate();
		}

		private void SetStPatrickObject(bool isPrivate)
		{
			// A placeholder object is looked up by name for the table kind. If it is missing, the
			// clover is hidden.
			var target = GameObject.Find (isPrivate ? "StPatricksCloverPrivatePH" : "StPatricksCloverPublicPH");
			if (target == null)
			{
				stPatricksClover.SetActive(false);
				return;
			}
			Vector2 size = ViewUtil.GetCanvasSize ();
			Vector3 viewport = Camera.main.WorldToViewportPoint(target.transform.position);
			RectTransform rt = stPatricksClover.GetComponent<RectTransform> ();
			// The placeholder's viewport position is scaled by the canvas size and set as the
			// clover's anchored position.
			rt.anchoredPosition = new Vector2 (size.x * viewport.x, size.y * viewport.y);
			stPatricksClover.SetActive (true);
		}


		/// <summary>
		/// Public fields are assigned in the Unity inspector. The properties near the top of the
		/// class expose several of them.
		/// </summary>
		public GameScreenHUD hud;
		public GameObject handParent;
		public GameObject shuffle;
		public MeldCardContainer cardContainer;
		public Deck deck;
		public Hand hand;
		public Pile pile;
		public TurnTimerScript timer;
		public BezierSpline playerKnockPath;
		public BezierSpline opponentKnockPath;
		public TableInfoView tableInfo;
		public TournamentTableInfoView tournamentTableInfo;
		public TutorialView tutorialView;
		public ChallengePanelController challengePanel;

		public WheelOfFortunePanel wheelPanel;
		public WheelOfFortunePanelButton wheelPanelButton;
		public WheelOfFortunePopupNotification wheelPopupNotification;
		public HowToPlayManager howToPlayManager;
		public RectTransform worldCanvas;
		public ChatPanelView chatPanelView;
		public BuyCoinsWidget buyCoinsWidget;
		public AnimationCurve positionInterpolation;
		public AnimationCurve rotationInterpolation;
		public DeadwoodPanel deadwoodPanel;
		/// <summary>
		/// Hidden by Reset and by RecoverFromKnock.
		/// </summary>
		public Image knockLens;
		public Image rivalPassed;

		[SerializeField]
		private BackButtonHandler backButtonHandler;

		[SerializeField]
		private CanvasGroup[] _canvasGroups;

		[SerializeField]
		private Canvas[] _canvases;

		[SerializeField]
		private Image logo;

		[SerializeField] 
		private Sprite logoNormal;

		[SerializeField]
		private Sprite logoTournament;

		[SerializeField]
		private Material carpetMaterialDefault; 

		[SerializeField]
		private Material carpetMaterialTournament; 

        [SerializeField]
        private WinStreakMeter winStreakMeter;

		[SerializeField]
        private GameObject ScoreButton;

		[SerializeField]
        private GameObject inboxMessageIndicator;

		[SerializeField]
		private ChestPanelView chestPanelView;

		/// <summary>
		/// Set by Init. Nearly every method uses it without a null check.
		/// </summary>
		private GameScreenMediator mediator;

		/// <summary>
		/// The source of the last CardPick. CardThrow and Knock send it to the mediator as an int.
		/// </summary>
		private CardSource source;

		/// <summary>
		/// Becomes true after the first PositionGameElementsOnce, so scaling is never applied
		/// twice.
		/// </summary>
		private bool elementsPositioned;

        [SerializeField]
        private GameObject stPatricksClover;

		private System.Collections.IEnumerator fadeCoroutine;
	}
}
