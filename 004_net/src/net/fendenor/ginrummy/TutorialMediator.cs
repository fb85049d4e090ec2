/*
 * Runs a scripted Gin Rummy tutorial on top of the normal game and meld screens, using fixed
 * responses built in code instead of live round data. StartTutorial switches the game screen into
 * tutorial mode through SetComponents, builds a state machine that maps each tutorial step to an
 * action method, and starts it after a one-second delay. Each action shows a notification, enables
 * or highlights only the control the step needs, and the step advances from a notification close
 * action, a public hook such as PickCard or GinButtonPressed, or the model's deadwood change
 * event. UI moved in front of the tutorial overlay is recorded in tutorialObjects so
 * ResetComponents can put it back; ResetComponents also reverses the switches SetComponents made,
 * and runs both when the player confirms leaving and in the final PlayNow step before a real game
 * starts.
 */
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using net.fendenor.gaminglib.audio;
using net.fendenor.ginrummy.analytics;
using net.fendenor.ginrummy.director;
using net.fendenor.ginrummy.game;
using net.fendenor.ginrummy.signals;
using net.fendenor.ginrummy.util;
using net.fendenor.ginrummy.util.statemachine;

namespace net.fendenor.ginrummy
{
    /// <summary>
    /// Most public methods here act only in the tutorial states they test against
    /// stateMachine.currentState and do nothing in any other state; StartTutorial,
    /// LeaveButtonPressed, ResetComponents, CardDealFinished and CardLayoffFinished do not check
    /// the state.
    /// </summary>
    public class TutorialMediator : strange.extensions.mediation.impl.Mediator
    {
        /// <summary>
        /// Created once by SetupStates and not cleared by ResetComponents; its currentState gates
        /// most of the handlers below.
        /// </summary>
        private TutorialStateMachine stateMachine;
        /// <summary>
        /// Handle of the pending PauseTurnTimer coroutine, kept so a later TimerTurn can stop it
        /// before scheduling a new one; null when nothing is pending.
        /// </summary>
        private IEnumerator pauseTurnTimer;
        /// <summary>
        /// Set on the first deadwood change during PickAce so the group sort is started only once
        /// in that state; ResetComponents clears it.
        /// </summary>
        private bool didSortCardsOnPickAceState = false;
        /// <summary>
        /// Deadwood value captured when a throw step begins; OnDeadwoodValueChanged compares the
        /// new value against it before treating the change as the scripted discard.
        /// </summary>
        private float turnStartDeadwoodValue;
        /// <summary>
        /// Leave confirmation popup currently shown, or null; while it is non-null
        /// PresentConfirmPopup returns without opening another one.
        /// </summary>
        private TutorialWarningPopup warningPopup;
        /// <summary>
        /// User's auto sort setting saved before SetComponents forces it off, so ResetComponents
        /// can restore the user's own choice.
        /// </summary>
        private bool autoSortWasOpen;
        /// <summary>
        /// Each entry remembers an object's original layer, or its original parent and canvases.
        /// Entries are not removed when reset, so ResetComponents restores the whole list,
        /// including entries already restored earlier.
        /// </summary>
        private List<TutorialObject> tutorialObjects = new List<TutorialObject>();

        [Inject]
        public TutorialView view { get; set; }

        [Inject]
        public UserModel userModel { get; set; }

        [Inject]
        public GameModel gameModel { get; set; }

        [Inject]
        public INotificationManager notificationManager { get; set; }

        [Inject]
        public HandCardBeganDraggingSignal handCardBeganDraggingSignal { get; set; }

        [Inject]
        public IPopupManager popupManager { get; set; }

        [Inject]
        public IAnalyticsService analyticsService { get; set; }

        [Inject]
        public PictureUtil pictureUtil { get; set; }

        [Inject]
        public TutorialEndSignal tutorialEndSignal { get; set; }

        [Inject]
        public IAudioManager audioManager { get; set; }

        [Inject]
        public SettingsModel settingsModel { get; set; }

        [Inject]
        public PlayNowRequestSignal PlayNowRequestSignal { get; set; }

        private GameScreenView gameView {
            get {
                return view.gameScreenView;
            }
        }

        private GameScreenHUD gameHud {
            get {
                return gameView.hud;
            }
        }

        /// <summary>
        /// Fetched with GetComponent on every access rather than stored; meldMediator below works
        /// the same way.
        /// </summary>
        private GameScreenMediator gameMediator {
            get {
                return gameView.gameObject.GetComponent<GameScreenMediator>();
            }
        }

        private MeldScreenView meldView {
            get {
                return view.meldScreenView;
            }
        }

        private MeldScreenMediator meldMediator {
            get {
                return meldView.gameObject.GetComponent<MeldScreenMediator>();
            }
        }

        /// <summary>
        /// Hands this mediator to the view and registers the meld scene; OnDestroy unregisters it,
        /// keeping the two calls paired over the mediator's lifetime.
        /// </summary>
        public override void OnRegister()
        {
            view.Init(this);
            view.MeldSceneRegister();
        }

        void OnDestroy()
        {
            view.MeldSceneUnregister();
        }

        /// <summary>
        /// SetComponents prepares the screen at once, while the state machine only starts one
        /// second later in StartWithDelay; the tutorial music starts immediately and
        /// ResetComponents stops the same track by name.
        /// </summary>
        public void StartTutorial()
        {
            SetComponents();
            StartCoroutine(StartWithDelay());
            audioManager.PlayMusic("Tutorial music");
        }

        /// <summary>
        /// A true result means the press was taken over by the tutorial leave confirmation; false
        /// means no tutorial is active and nothing was done here.
        /// </summary>
        public bool LeaveButtonPressed()
        {
            if (!gameModel.isTutorialActive)
            {
                return false;
            }

            PresentConfirmPopup();
            return true;
        }

        /// <summary>
        /// Returns early unless gameModel.isTutorialActive is already set, so the flag must be
        /// raised before StartTutorial for any tutorial setup, including building the state
        /// machine, to happen. Otherwise it hides the normal bottom panel, disables deck and pile,
        /// mutes notifications and how-to-play tips, subscribes to deadwood changes and card drags,
        /// and keeps the leave button non-interactable until StartWithDelay enables it.
        /// </summary>
        void SetComponents()
        {
            if(!gameModel.isTutorialActive) {
                return;
            }

            gameHud.bottomPanel.SetActive(false);
            view.tutorialComponents.SetActive(true);
            view.leaveButton.interactable = false;
            view.leaveButtonParent.SetActive(true);
            view.tutorialNotificationView.gameObject.SetActive(true);
            gameView.pile.Disable();
            gameView.deck.Disable();
            gameModel.OnDeadwoodValueChange += OnDeadwoodValueChanged;
            //Disable auto sort buttons
            autoSortWasOpen = settingsModel.AutoSortOn;
            settingsModel.AutoSortOn = false;
            gameView.deadwoodPanel.SetAutoSortComponentsVisible(false);
            // Transition None removes the colour tint from both sort buttons while they are inert;
            // GroupSortStateOpen and RunSortStateOpen turn ColorTint back on for one button each
            // when their step begins.
            gameView.deadwoodPanel.RunSortButton.transition = Selectable.Transition.None;
            gameView.deadwoodPanel.GroupSortButton.transition = Selectable.Transition.None;
            gameView.deadwoodPanel.SetButtonsInteractable(false);
            // Paired with RemoveListener in ResetComponents; OnHandCardBeganDragging only reacts
            // in the ThrowKing and ThrowNine states.
            handCardBeganDraggingSignal.AddListener(OnHandCardBeganDragging);
            notificationManager.notificationsEnabled = false;
            view.HowToPlayManager.tutorialsEnabled = false;
            gameView.tableInfo.UpdateTableInfo();

            //Opponent may have existing data but it doesn't belong to Sam the assistant so remove them.
            gameHud.opponentPlayerView.Reset();
            // Fills the opponent panel with fixed tutorial text and the image held by the tutorial
            // view, so nothing from an earlier opponent remains visible.
            gameHud.opponentPlayerView.userImage.texture = view.opponentImage.texture;
            gameHud.opponentPlayerView.nameText.text = "Doutzen E.";
            gameHud.opponentPlayerView.chipsText.text = "198.678";
            gameHud.opponentPlayerView.levelText.text = "44";

            // Moves the world canvas and its children onto the Tutorial layer; SetTutorialObject
            // uses the same layer for world objects, and GinButtonPressed and ResetComponents put
            // the canvas back on Default.
            int layerIndex = LayerMask.NameToLayer("Tutorial");
            gameView.worldCanvas.transform.SetTransformLayer(layerIndex);

            // SetupStates builds the machine only on the first call, so a later tutorial run
            // reuses the existing machine.
            SetupStates();
        }

        // Call this method when tutorial is end or you'r about to exit tutorial and play a real game.
        public void ResetComponents()
        {
            // Clearing isTutorialActive first makes LeaveButtonPressed return false from here on;
            // the view and model are then reset, and the scripted round finish response stored by
            // CardLayoffStateAction is dropped.
            gameModel.isTutorialActive = false;
            didSortCardsOnPickAceState = false;
            gameView.Reset();
            gameModel.RemoveOpponentPlayer();
            gameModel.Reset();
            gameModel.roundFinishResponse = null;            
            gameHud.bottomPanel.SetActive(true);
            view.tutorialComponents.SetActive(false);
            view.leaveButtonParent.SetActive(false);
            gameView.pile.Enable();
            gameView.deck.Enable();
            // Mirrors the subscription in SetComponents; without it, deadwood changes during a
            // real game would still reach OnDeadwoodValueChanged.
            gameModel.OnDeadwoodValueChange -= OnDeadwoodValueChanged;                        
            //Enable auto sort buttons
            settingsModel.AutoSortOn = autoSortWasOpen;
            gameView.deadwoodPanel.GroupSortButton.transition = Selectable.Transition.ColorTint;
            gameView.deadwoodPanel.RunSortButton.transition = Selectable.Transition.ColorTint;
            gameView.deadwoodPanel.SetButtonsInteractable(true);
            handCardBeganDraggingSignal.RemoveListener(OnHandCardBeganDragging);
            notificationManager.notificationsEnabled = true;
            view.HowToPlayManager.tutorialsEnabled = true;

            int layerIndex = LayerMask.NameToLayer("Default");
            gameView.worldCanvas.transform.SetTransformLayer(layerIndex);

            // Returns every recorded object to its original parent or layer, including the hand,
            // deck and pile lifted in CardDealStateAction when the player leaves in the middle of
            // the tutorial.
            foreach(TutorialObject tObject in tutorialObjects) {
                ResetTutorialObject(tObject);
            }

            // When the notification is open, its destruction is deferred to closeAction so it
            // hides first; this also replaces the step callback set there, so closing it no longer
            // advances the tutorial. A closed notification is destroyed at once.
            if (view.tutorialNotificationView.isOpen) {
                view.tutorialNotificationView.closeAction = (() => {
                    Destroy(view.tutorialNotificationView.gameObject);
                });
                view.tutorialNotificationView.Hide();

            } else {
                if (view.tutorialNotificationView != null) {
                    Destroy(view.tutorialNotificationView.gameObject);
                }
            }

            // Clears guidance markers that can still be on screen when the player leaves mid-step:
            // the hand gesture and the arrows placed on the two sort buttons and the deadwood
            // bubble.
            HandGesture.Remove(gameHud.overlayCanvas);
            audioManager.StopMusic("Tutorial music");
            GreenArrow.Remove(gameView.deadwoodPanel.GroupSortButton.gameObject);
            GreenArrow.Remove(view.deadwoodBubble.gameObject);
            GreenArrow.Remove(gameView.deadwoodPanel.RunSortButton.gameObject);
        }

        /// <summary>
        /// The one-second wait runs before stateMachine.Start, so the first step appears only after
        /// the screen has switched to tutorial mode; the leave button becomes usable only once the
        /// machine is running.
        /// </summary>
        IEnumerator StartWithDelay()
        {
            yield return new WaitForSeconds(1f);
            stateMachine.Start();
            gameHud.opponentPlayerView.Close();
            view.leaveButton.interactable = true;
        }

        /// <summary>
        /// Compares the underlying enum values: CardLayoff and any state whose value is at least
        /// CardLayoff's counts as being on the meld screen.
        /// </summary>
        private bool IsInMeldScreen {
            get {
                return stateMachine.currentState >= TutorialStateMachine.TutorialState.CardLayoff;
            }
        }

        /// <summary>
        /// Shows at most one leave confirmation at a time. The gray button resets the tutorial and
        /// returns to the lobby, except in the PlayNow state, where PlayNowStateAction already runs
        /// ResetComponents and starts a real game. dismissAction clears the field so a later press
        /// can open the popup again, and SetAsLastSibling draws it above its siblings.
        /// </summary>
        private void PresentConfirmPopup()
        {
            if (warningPopup != null)
            {
                return;
            }

            warningPopup = popupManager.GetTutorialWarningPopup(TutorialWarningPopup.State.TUTORIAL_LEAVE);
            warningPopup.grayButtonAction = delegate
            {
                if (stateMachine != null && stateMachine.currentState != TutorialStateMachine.TutorialState.PlayNow)
                {
                    ResetComponents();
                    gameMediator.ResetAndSwitchToLobbyScreen();
                }
            };
            warningPopup.dismissAction = delegate
            {
                warningPopup = null;
            };
            warningPopup.transform.SetAsLastSibling();
            warningPopup.Present();
        }

        /// <summary>
        /// Registers the action method run for each TutorialState; movement between states happens
        /// only through stateMachine.MoveToNextState, called from the callbacks and hooks below.
        /// </summary>
        void SetupStates()
        {
            // If is not null skip to set again
            if (stateMachine != null)
            {
                return;
            }
            stateMachine = new TutorialStateMachine();
            stateMachine.AddState(TutorialStateMachine.TutorialState.Intro, IntroStateAction);
            stateMachine.AddState(TutorialStateMachine.TutorialState.GoOn, GoOnStateAction);
            stateMachine.AddState(TutorialStateMachine.TutorialState.CardDeal, CardDealStateAction);
            stateMachine.AddState(TutorialStateMachine.TutorialState.Pass, PassStateAction);
            stateMachine.AddState(TutorialStateMachine.TutorialState.OpponentPass, OpponentPassStateAction);
            stateMachine.AddState(TutorialStateMachine.TutorialState.PickQueen, PickQueenStateAction);
            stateMachine.AddState(TutorialStateMachine.TutorialState.GroupSort, GroupSortStateAction);
            stateMachine.AddState(TutorialStateMachine.TutorialState.ThrowKing, ThrowKingStateAction);
            stateMachine.AddState(TutorialStateMachine.TutorialState.OpponentPlaysAce, OpponentPlaysAceStateAction);
            stateMachine.AddState(TutorialStateMachine.TutorialState.PickAce, PickAceStateAction);
            stateMachine.AddState(TutorialStateMachine.TutorialState.RunRule, RunRuleStateAction);
            stateMachine.AddState(TutorialStateMachine.TutorialState.CheckKnock, CheckKnockStateAction);
            stateMachine.AddState(TutorialStateMachine.TutorialState.ThrowNine, ThrowNineStateAction);
            stateMachine.AddState(TutorialStateMachine.TutorialState.OpponentPlaysJack, OpponentPlaysJackStateAction);
            stateMachine.AddState(TutorialStateMachine.TutorialState.PickSeven, PickSevenStateAction);
            stateMachine.AddState(TutorialStateMachine.TutorialState.RunSort, RunSortStateAction);
            stateMachine.AddState(TutorialStateMachine.TutorialState.Gin, GinStateAction);
            stateMachine.AddState(TutorialStateMachine.TutorialState.CardLayoff, CardLayoffStateAction);
            stateMachine.AddState(TutorialStateMachine.TutorialState.DeadwoodDisplay, DeadwoodDisplayStateAction);
            stateMachine.AddState(TutorialStateMachine.TutorialState.LayoffInfo, LayoffInfoStateAction);
            stateMachine.AddState(TutorialStateMachine.TutorialState.GinAnimation, GinAnimationStateAction);
            stateMachine.AddState(TutorialStateMachine.TutorialState.PlayNow, PlayNowStateAction);
        }

        /// <summary>
        /// Advances after the given delay, 0.5 s by default; some callbacks, such as
        /// GoOnStateCallback or CardLayoffFinished, call stateMachine.MoveToNextState directly with
        /// no wait.
        /// </summary>
        IEnumerator MoveToNextState(float delay = 0.5f)
        {
            yield return new WaitForSeconds(delay);
            stateMachine.MoveToNextState();
        }

        /// <summary>
        /// Notification steps follow one pattern: Reset, fill in the text and button label, assign
        /// the step's callback to closeAction, then Present; that callback is what advances the
        /// machine.
        /// </summary>
        void IntroStateAction()
        {
            // The user's name is inserted in green through rich text tags in the notification
            // text.
            var msg = string.Format("HEY <color=green>{0}</color>, I'm Sam, your assistant.\nLet me help you become one of the best players of Gin Rummy.", userModel.user.name);
            view.tutorialNotificationView.Reset();
            view.tutorialNotificationView.infoText.text = msg;
            view.tutorialNotificationView.greenButtonText.text = "HELLO";
            view.tutorialNotificationView.closeAction = IntroStateCallback;
            view.tutorialNotificationView.Present();
        }

        void IntroStateCallback()
        {
            StartCoroutine(MoveToNextState(0.5f));
        }

        void GoOnStateAction()
        {
            view.tutorialNotificationView.Reset();
            view.tutorialNotificationView.infoText.text = "If you are ready, let's deal to get 10 cards in your hand.";
            view.tutorialNotificationView.greenButtonText.text = "GO ON";
            view.tutorialNotificationView.closeAction = GoOnStateCallback;
            view.tutorialNotificationView.Present();
        }

        /// <summary>
        /// Advances immediately, without the half-second wait the other callbacks use.
        /// </summary>
        void GoOnStateCallback()
        {
            stateMachine.MoveToNextState();
        }

        // Before deal we're preparing our mock start round response, so server doesn't send us a round start response.
        void CardDealStateAction()
        {
            // Scripted start response: a ten-card user hand, a stack count of 31 and a single
            // discarded card, plus the game, round and table ids copied into the model below.
            var response = "{\"command\":4000,\"command_name\":\"CLIENT_GAME_START\",\"error_code\":0,\"userHand\":[51,38,18,19,21,2,3,13,35,46],\"desktop\":{\"stackCount\":31,\"discardedCards\":[37],\"topCard\":12},\"gameId\":42586,\"roundId\":1,\"tableId\":4213,\"safeChips\":306}";
            var startRoundResponse = JsonUtility.FromJson<StartGameResponse>(response);
            gameModel.gameId = startRoundResponse.gameId;
            gameModel.roundId = startRoundResponse.roundId;
            gameModel.safeChips = startRoundResponse.safeChips;
            gameModel.userHand = startRoundResponse.userHand;
            gameModel.deck = startRoundResponse.desktop;
            // The only discarded card in the response becomes firstCard, the upcard the player is
            // told to pass in the Pass step.
            gameModel.firstCard = startRoundResponse.desktop.discardedCards [0];
            gameModel.previouslyPlayedOpponent = null;

            //CARD DEALING ANIMATIONS START HERE
            gameView.shuffle.SetActive(true);
            gameView.StartShuffle(true);
            
            // Hand, deck and pile are recorded and moved onto the HUD overlay canvas;
            // CardLayoffStateAction restores the hand entry and ResetComponents restores all
            // three.
            var obj = new TutorialComponents(new GameObject[] { gameView.hand.gameObject, gameView.deck.gameObject, gameView.pile.gameObject }, gameHud.overlayCanvas, null);
            foreach (var tObject in obj.frontObjects)
            {
                SetTutorialObject(tObject, obj.frontObjectCanvas);
            }

            // Matches stackCount 31 in the response; PickCard then shows 30 after the PickQueen
            // draw and 29 after the PickSeven draw, one less for each stack draw.
            gameView.UpdateStackCount(31);
        }

        /// <summary>
        /// Runs once the deal animation is done: shows the bottom panel but keeps the hand
        /// disabled, starts the player's turn timer, then advances after 0.5 s.
        /// </summary>
        public void CardDealFinished()
        {
            gameHud.bottomPanel.SetActive(true);
            gameView.hand.Disable();
            TimerTurn(true);
            // Card dealer animation is done so move on to next state
            StartCoroutine(MoveToNextState());
        }

        /// <summary>
        /// The green button is hidden, so this notification closes through PassButtonPressed rather
        /// than by its own button; the pass button is lifted onto the overlay canvas and a tap
        /// gesture is placed over it.
        /// </summary>
        void PassStateAction()
        {
            view.tutorialNotificationView.Reset();
            view.tutorialNotificationView.avatar.sprite = view.tutorialNotificationView.winkSprite;
            view.tutorialNotificationView.infoText.text = "I think <size=40><color=red>J</color><sprite=2></size> is not very helpful.\nDon't worry though, it's just an \"Upcard\". This special beginning card can be <color=green>drawn</color> or <color=green>passed</color> for a non-dealer player. So, better to <color=green>\"PASS\"</color> it, huh?";
            view.tutorialNotificationView.HideGreenButton();
            view.tutorialNotificationView.closeAction = PassStateCallback;
            view.tutorialNotificationView.Present();
            SetTutorialObject(gameHud.passButton.gameObject, gameHud.overlayCanvas);
            gameView.ShowPassButton();
            var buttonRT = gameHud.passButton.transform as RectTransform;

            // The hand sits 40 % of the button's width to the right and 40 % of its height below
            // its anchored position: a button at (100, -50) sized 200 by 80 gives (180, -82).
            var x = buttonRT.anchoredPosition.x + buttonRT.sizeDelta.x*0.4F;
            var y = buttonRT.anchoredPosition.y - buttonRT.sizeDelta.y*0.4F;
            var handPos = new Vector2(x, y);
                
            HandGesture.Add(gameHud.overlayCanvas, AnimationType.Tap, handPos);
        }

        /// <summary>
        /// Acts only in the Pass state, removing the gesture and hiding the notification whose
        /// closeAction, PassStateCallback, advances the tutorial; a pass pressed in any other state
        /// changes nothing here.
        /// </summary>
        public void PassButtonPressed()
        {
            if (stateMachine.currentState == TutorialStateMachine.TutorialState.Pass)
            {
                HandGesture.Remove(gameHud.overlayCanvas);
                view.tutorialNotificationView.Hide();
            }
        }

        void PassStateCallback()
        {
            StartCoroutine(MoveToNextState());
        }

        /// <summary>
        /// Hands the turn timer to the opponent before the scripted pass begins.
        /// </summary>
        void OpponentPassStateAction()
        {
            TimerTurn(false);
            StartCoroutine(OpponentPass());
        }

        /// <summary>
        /// Waits 0.25 s, lifts the opponent panel onto the overlay canvas, holds it for 2 s, then
        /// plays the pass with RivalPassedFinished as the completion callback.
        /// </summary>
        IEnumerator OpponentPass()
        {
            yield return new WaitForSeconds(0.25f);

            SetTutorialObject(gameHud.opponentPlayerView.gameObject, gameHud.overlayCanvas);
            yield return new WaitForSeconds(2f);
            gameView.RivalPassed(RivalPassedFinished, true);
        }

        /// <summary>
        /// Gives the timer back to the player, explains the pass, and disables and darkens the top
        /// card of the pile so the next pick has to come from the stack.
        /// </summary>
        void RivalPassedFinished()
        {
            TimerTurn(true);
            view.tutorialNotificationView.Reset();
            view.tutorialNotificationView.avatar.sprite = view.tutorialNotificationView.happySprite;
            view.tutorialNotificationView.infoText.text = "Your opponent doesn't want it either.";
            view.tutorialNotificationView.greenButtonText.text = "I SEE";
            view.tutorialNotificationView.closeAction = OpponentPastStateCallback;
            view.tutorialNotificationView.Present();
            gameView.pile.DisableAndDarkenTopCard();                                 
        }

        void OpponentPastStateCallback()
        {
            StartCoroutine(MoveToNextState());
        }

        /// <summary>
        /// No callback is assigned for this step; once the drawn card changes the deadwood value,
        /// OnDeadwoodValueChanged advances. A fresh TurnInfo and the MY_TURN_PICK state put the
        /// model in the pick phase of the player's turn, with only the deck enabled.
        /// </summary>
        void PickQueenStateAction()
        {
            view.tutorialNotificationView.Reset();
            view.tutorialNotificationView.infoText.text = "Here we go, it's our turn.\nWe must draw a card from stack pile by <color=green>\"TAPPING\"</color> on facedown cards.";
            view.tutorialNotificationView.HideGreenButton();
            view.tutorialNotificationView.Present();
            gameModel.turnInfo = new TurnInfo();
            gameModel.GameState = FsmState.MY_TURN_PICK;
            gameView.deck.Enable();
            // The gesture offset is (60, 0) when the deck is the pick source, here and in
            // PickSeven, and (-60, 0) in PickAce, where the pile is enabled instead.
            HandGesture.Add(gameHud.overlayCanvas, AnimationType.SwipeDown, new Vector2(60, 0));
        }

        /// <summary>
        /// In each of the three pick states it disables the source just used, hides the
        /// notification and gesture and, for the two stack draws, lowers the shown count from 31 to
        /// 30 and then to 29; in any other state it does nothing.
        /// </summary>
        public void PickCard()
        {            
            if (stateMachine.currentState == TutorialStateMachine.TutorialState.PickQueen)
            {
                gameView.deck.Disable();
                view.tutorialNotificationView.Hide();
                HandGesture.Remove(gameHud.overlayCanvas);
                gameView.UpdateStackCount(30);
            }
            else if (stateMachine.currentState == TutorialStateMachine.TutorialState.PickAce)
            {
                gameView.pile.Disable();
                view.tutorialNotificationView.Hide();
                HandGesture.Remove(gameHud.overlayCanvas);
            }
            else if (stateMachine.currentState == TutorialStateMachine.TutorialState.PickSeven)
            {
                gameView.deck.Disable();
                view.tutorialNotificationView.Hide();
                HandGesture.Remove(gameHud.overlayCanvas);
                gameView.UpdateStackCount(29);
            }
        }

        /// <summary>
        /// Subscribed in SetComponents. In PickQueen and PickSeven a change means the drawn card
        /// reached the hand and the step advances; in PickAce the hand is grouped once and
        /// SortCardsByGroup advances; in the throw states the change is checked against
        /// turnStartDeadwoodValue.
        /// </summary>
        public void OnDeadwoodValueChanged(int deadwoodValue)
        {
            // After drew a card, will be autosorted anyway
            if (stateMachine.currentState == TutorialStateMachine.TutorialState.PickQueen)
            {
                // Stop showing other handcards. This card will be discarded and erase.
                gameView.hand.Disable();
                StartCoroutine(MoveToNextState());
            }
            else if (stateMachine.currentState == TutorialStateMachine.TutorialState.PickAce)
            {
                // Stop showing other handcards. This card will be discarded and erase.
                gameView.hand.Disable();
                // Only the first change in PickAce starts a sort: it sets the flag and starts
                // SortCardsByGroup, and any later change in that state, for example one raised
                // while sorting, only disables the hand.
                if (didSortCardsOnPickAceState)
                {
                    // Skip sort if we did sort already.
                    return;
                }
                didSortCardsOnPickAceState = true;
                StartCoroutine(SortCardsByGroup());
            }
            else if (stateMachine.currentState == TutorialStateMachine.TutorialState.PickSeven)
            {
                // Stop showing other handcards. This card will be discarded and erase.
                gameView.hand.Disable();                
                StartCoroutine(MoveToNextState());
            }
            // Check if deadwoodvalue is increased, if not it's not our ThrowKing card
            else if (stateMachine.currentState == TutorialStateMachine.TutorialState.ThrowKing)
            {
                // Equal values also pass, so the discard is accepted whenever the value has not
                // dropped below the one captured in ThrowKingStateAction. The turn then goes to
                // the opponent, card 13, made touchable in that step, is animated back to the
                // pile, and ThrowCard advances.
                if (gameModel.DeadwoodValue >= turnStartDeadwoodValue)
                {
                    gameView.hand.Disable();
                    gameModel.GameState = FsmState.OPPONENT_TURN;
                    StartCoroutine(gameView.hand.ReturnCardToPile(13, true));
                    ThrowCard();
                }
            }
            // Check if deadwoodvalue is increased, if not it's not our ThrowNine card
            else if (stateMachine.currentState == TutorialStateMachine.TutorialState.ThrowNine)
            {
                // Same handling as ThrowKing, using card 35 and the value captured in
                // ThrowNineStateAction.
                if (gameModel.DeadwoodValue >= turnStartDeadwoodValue)
                {
                    gameView.hand.Disable();
                    gameModel.GameState = FsmState.OPPONENT_TURN;
                    StartCoroutine(gameView.hand.ReturnCardToPile(35, true));
                    ThrowCard();
                }
            }
        }

        /// <summary>
        /// After half a second the hand is grouped, then the state is checked again, because it may
        /// have changed during the wait; only a still-current PickAce advances.
        /// </summary>
        IEnumerator SortCardsByGroup()
        {
            yield return new WaitForSeconds(0.5F);
            gameView.Group();
            if (stateMachine.currentState == TutorialStateMachine.TutorialState.PickAce)
            {
                StartCoroutine(MoveToNextState());
            }
        }

        /// <summary>
        /// openAction enables the group sort button only once the notification has opened;
        /// GroupButtonPressed then hides the notification and closeAction advances.
        /// </summary>
        void GroupSortStateAction()
        {
            view.tutorialNotificationView.Reset();
            view.tutorialNotificationView.infoText.text = "<size=40><color=black>Q</color><sprite=4></size>, Excellent!\nLet's sort our cards by using <color=green>\"7777 BUTTON\"</color>\nand see which one is a good choice for discarding.";
            view.tutorialNotificationView.HideGreenButton();
            view.tutorialNotificationView.closeAction = GroupSortStateCallback;
            view.tutorialNotificationView.openAction = GroupSortStateOpen;
            view.tutorialNotificationView.Present();
        }

        void GroupSortStateOpen()
        {
            // Undoes, for this one button, what SetComponents did to both sort buttons, and points
            // a green arrow at it.
            gameView.deadwoodPanel.GroupSortButton.interactable = true;
            gameView.deadwoodPanel.GroupSortButton.transition = Selectable.Transition.ColorTint;
            GreenArrow.Add(gameView.deadwoodPanel.GroupSortButton.gameObject, GreenArrow.ArrowDirection.Down);
        }

        void GroupSortStateCallback()
        {
            StartCoroutine(MoveToNextState());
        }

        /// <summary>
        /// Acts only in GroupSort: removes the arrow and makes the button inert again, so the sort
        /// cannot be repeated in later steps.
        /// </summary>
        public void GroupButtonPressed()
        {
            if (stateMachine.currentState == TutorialStateMachine.TutorialState.GroupSort)
            {                
                GreenArrow.Remove(gameView.deadwoodPanel.GroupSortButton.gameObject);
                gameView.deadwoodPanel.GroupSortButton.interactable = false;
                view.tutorialNotificationView.Hide();
            }
        }

        /// <summary>
        /// Captures the current deadwood value, switches the model to the throw phase and makes
        /// card 13, looked up by raw index, touchable; the discard itself is detected in
        /// OnDeadwoodValueChanged.
        /// </summary>
        void ThrowKingStateAction()
        {
            view.tutorialNotificationView.Reset();
            view.tutorialNotificationView.infoText.text = "<size=40><color=black>K</color><sprite=4></size> seems Highest rank <color=red>\"10 points\"</color> for deadwood\nand it is not in any set or run.\nLet's discard it by <color=green>\"SWIPING\"</color> on faceup card's deck";
            view.tutorialNotificationView.HideGreenButton();
            view.tutorialNotificationView.Present();
            HandGesture.Add(gameHud.overlayCanvas, AnimationType.SwipeUp);
            turnStartDeadwoodValue = gameModel.DeadwoodValue;
            gameModel.GameState = FsmState.MY_TURN_THROW;
            var card = gameView.hand.GetCardFromRawIndex(13);
            card.Touchable = true;
        }

        /// <summary>
        /// Starting to drag a card in either throw state is enough to remove the gesture and hide
        /// the notification, before the card is released.
        /// </summary>
        void OnHandCardBeganDragging()
        {
            if (stateMachine.currentState == TutorialStateMachine.TutorialState.ThrowKing)
            {
                HandGesture.Remove(gameHud.overlayCanvas);
                view.tutorialNotificationView.Hide();
            }
            else if (stateMachine.currentState == TutorialStateMachine.TutorialState.ThrowNine)
            {
                HandGesture.Remove(gameHud.overlayCanvas);
                view.tutorialNotificationView.Hide();
            }
        }

        /// <summary>
        /// Advances after 0.5 s in the two throw states and ignores other states;
        /// OnDeadwoodValueChanged calls it right after starting the return of the scripted card to
        /// the pile.
        /// </summary>
        public void ThrowCard()
        {
            if (stateMachine.currentState == TutorialStateMachine.TutorialState.ThrowKing)
            {
                StartCoroutine(MoveToNextState());
            }
            else if (stateMachine.currentState == TutorialStateMachine.TutorialState.ThrowNine)
            {
                StartCoroutine(MoveToNextState());
            }
        }

        /// <summary>
        /// Hands the timer to the opponent, then plays a scripted opponent move after a wait.
        /// </summary>
        void OpponentPlaysAceStateAction()
        {
            TimerTurn(false);
            StartCoroutine(OpponentPlaysAce());
        }

        /// <summary>
        /// After three seconds a PlayResponse built in code throws card 1 with from set to 1;
        /// OpponentPlaysJack builds the same with card 24 and from set to -1. OpponentPlayFinished
        /// advances the tutorial when it is called in either opponent state.
        /// </summary>
        IEnumerator OpponentPlaysAce()
        {
            yield return new WaitForSeconds(3);
            PlayResponse opponentPlayResponse = new PlayResponse();
            opponentPlayResponse.throwCard = 1;      
            opponentPlayResponse.from = 1;
            gameView.OpponentPlay(opponentPlayResponse);
        }

        /// <summary>
        /// Advances only in OpponentPlaysAce or OpponentPlaysJack; calls in any other state are
        /// ignored.
        /// </summary>
        public void OpponentPlayFinished()
        {
            if (stateMachine.currentState == TutorialStateMachine.TutorialState.OpponentPlaysAce)
            {
                StartCoroutine(MoveToNextState());
            }
            else if (stateMachine.currentState == TutorialStateMachine.TutorialState.OpponentPlaysJack)
            {
                StartCoroutine(MoveToNextState());
            }
        }

        /// <summary>
        /// Unlike PickQueen, the pile is enabled and the deck disabled, and the gesture sits at
        /// (-60, 0); PickCard and OnDeadwoodValueChanged handle the pick.
        /// </summary>
        void PickAceStateAction()
        {
            TimerTurn(true);
            view.tutorialNotificationView.Reset();
            view.tutorialNotificationView.infoText.text = "It's our turn again.\n<size=40><color=black>A</color><sprite=4></size> could form a run with <size=40><color=black>2</color><sprite=4></size> - <size=40><color=black>3</color><sprite=4></size>, so lets take it\nby <color=green>\"TAPPING\"</color> on faceup card's deck.";
            view.tutorialNotificationView.HideGreenButton();
            view.tutorialNotificationView.Present();
            gameView.pile.Enable();
            gameModel.GameState = FsmState.MY_TURN_PICK;
            gameView.deck.Disable();
            HandGesture.Add(gameHud.overlayCanvas, AnimationType.SwipeDown, new Vector2(-60, 0));
        }

        void RunRuleStateAction()
        {
            view.tutorialNotificationView.Reset();
            view.tutorialNotificationView.avatar.sprite = view.tutorialNotificationView.winkSprite;
            view.tutorialNotificationView.infoText.text = "Keep in mind that, <sprite=3> or more cards of the same suit ranked consecutively is a valid run. However, <sprite=5> is not a valid run.";
            view.tutorialNotificationView.greenButtonText.text = "I SEE";
            view.tutorialNotificationView.closeAction = RunRuleStateCallback;
            view.tutorialNotificationView.Present();
        }

        void RunRuleStateCallback()
        {
            StartCoroutine(MoveToNextState());
        }

        /// <summary>
        /// Shows the deadwood bubble with an arrow pointing at it; CheckKnockStateCallback removes
        /// both before advancing.
        /// </summary>
        void CheckKnockStateAction()
        {
            view.tutorialNotificationView.Reset();
            view.tutorialNotificationView.avatar.sprite = view.tutorialNotificationView.sadSprite;
            view.tutorialNotificationView.infoText.text = "DO WE HAVE A KNOCK?\nSorry, your DEADWOOD sum is at \"<size=40><color=red>35</color></size>\". We need \"<size=40><color=green>10</color></size>\" or less to <color=orange>\"KNOCK\"</color> after discarding a card.";
            view.tutorialNotificationView.greenButtonText.text = "GOTCHA";
            view.tutorialNotificationView.closeAction = CheckKnockStateCallback;
            view.tutorialNotificationView.Present();
            view.deadwoodBubble.SetActive(true);
            GreenArrow.Add(view.deadwoodBubble.gameObject, GreenArrow.ArrowDirection.Down);
        }

        void CheckKnockStateCallback()
        {
            GreenArrow.Remove(view.deadwoodBubble.gameObject);
            view.deadwoodBubble.SetActive(false);
            StartCoroutine(MoveToNextState());
        }

        /// <summary>
        /// Same flow as ThrowKingStateAction, with card 35 as the only card made touchable and a
        /// fresh deadwood value captured for the comparison.
        /// </summary>
        void ThrowNineStateAction()
        {
            view.tutorialNotificationView.Reset();
            view.tutorialNotificationView.infoText.text = "Let's discard <size=40><color=red>9</color><sprite=2></size> by <color=green>\"SWIPING\"</color> on face up card's deck to lower the deadwood count as much as possible.";
            view.tutorialNotificationView.HideGreenButton();
            view.tutorialNotificationView.Present();
            HandGesture.Add(gameHud.overlayCanvas, AnimationType.SwipeUp);
            turnStartDeadwoodValue = gameModel.DeadwoodValue;
            gameModel.GameState = FsmState.MY_TURN_THROW;
            var card = gameView.hand.GetCardFromRawIndex(35);
            card.Touchable = true;
        }

        void OpponentPlaysJackStateAction()
        {
            TimerTurn(false);
            StartCoroutine(OpponentPlaysJack());
        }

        IEnumerator OpponentPlaysJack()
        {
            yield return new WaitForSeconds(3f);
            PlayResponse opponentPlayResponse = new PlayResponse();
            opponentPlayResponse.throwCard = 24;
            opponentPlayResponse.from = -1;
            gameView.OpponentPlay(opponentPlayResponse);
        }

        /// <summary>
        /// Setting deck.topCard to 20 before enabling the deck scripts the card for this stack
        /// draw; the pile is disabled so the stack is the only source.
        /// </summary>
        void PickSevenStateAction()
        {
            view.tutorialNotificationView.Reset();
            view.tutorialNotificationView.avatar.sprite = view.tutorialNotificationView.happySprite;
            view.tutorialNotificationView.infoText.text = "Oppps, seems <size=40><color=red>9</color><sprite=2></size> useful to her.\nAnyway it's our turn again. Hmm <size=40><color=red>J</color><sprite=1></size>... Guess, you don't need it.\nWe should draw a card from stack pile by <color=green>\"TAPPING\"</color> on it.";
            view.tutorialNotificationView.HideGreenButton();
            view.tutorialNotificationView.Present();
            TimerTurn(true);
            gameModel.deck.topCard = 20;
            gameModel.GameState = FsmState.MY_TURN_PICK;
            gameView.pile.Disable();
            gameView.deck.Enable();
            HandGesture.Add(gameHud.overlayCanvas, AnimationType.SwipeDown, new Vector2(60, 0));
        }

        /// <summary>
        /// Same flow as GroupSortStateAction, using the run sort button, RunSortStateOpen and
        /// RunButtonPressed.
        /// </summary>
        void RunSortStateAction()
        {
            view.tutorialNotificationView.Reset();
            view.tutorialNotificationView.avatar.sprite = view.tutorialNotificationView.winkSprite;
            view.tutorialNotificationView.infoText.text = "<size=40><color=red>7</color><sprite=1></size>, Awesome!\nYou are on your luck day, huh <sprite=6>\nYou can use <color=green>\"1234 BUTTON\"</color> to make a RUN.";
            view.tutorialNotificationView.HideGreenButton();
            view.tutorialNotificationView.closeAction = RunSortStateCallback;
            view.tutorialNotificationView.openAction = RunSortStateOpen;
            view.tutorialNotificationView.Present();
        }

        void RunSortStateOpen()
        {
            gameView.deadwoodPanel.RunSortButton.interactable = true;
            gameView.deadwoodPanel.RunSortButton.transition = Selectable.Transition.ColorTint;
            GreenArrow.Add(gameView.deadwoodPanel.RunSortButton.gameObject, GreenArrow.ArrowDirection.Down);
        }

        void RunSortStateCallback()
        {
            StartCoroutine(MoveToNextState());
        }

        /// <summary>
        /// Acts only in RunSort: removes the arrow and makes the run button inert again, then hides
        /// the notification so its closeAction advances.
        /// </summary>
        public void RunButtonPressed()
        {
            if (stateMachine.currentState == TutorialStateMachine.TutorialState.RunSort)
            {
                GreenArrow.Remove(gameView.deadwoodPanel.RunSortButton.gameObject);
                gameView.deadwoodPanel.RunSortButton.interactable = false;
                view.tutorialNotificationView.Hide();
            }
        }

        /// <summary>
        /// The gin button is lifted onto the overlay canvas and gets the same tap gesture placement
        /// as the pass button: 40 % of its width right and 40 % of its height down.
        /// </summary>
        void GinStateAction()
        {
            view.tutorialNotificationView.Reset();
            view.tutorialNotificationView.avatar.sprite = view.tutorialNotificationView.happySprite;
            view.tutorialNotificationView.infoText.text = "AWESOME! We used all the cards on Sets and Runs.\nNow, we're done. There is no DEADWOOD on our hand.\nThat means, we can go <color=green>\"GIN\"</color> and get a <color=green>\"25 POINTS BONUS\"</color> now!";
            view.tutorialNotificationView.HideGreenButton();
            view.tutorialNotificationView.closeAction = GinStateCallback;
            view.tutorialNotificationView.Present();
            SetTutorialObject(gameHud.ginButton.gameObject, gameHud.overlayCanvas);
            gameView.ShowGinButton();
            var buttonRT = gameHud.ginButton.transform as RectTransform;

            var x = buttonRT.anchoredPosition.x + buttonRT.sizeDelta.x * 0.4F;
            var y = buttonRT.anchoredPosition.y - buttonRT.sizeDelta.y * 0.4F;
            var handPos = new Vector2(x, y);

            HandGesture.Add(gameHud.overlayCanvas, AnimationType.Tap, handPos);
        }

        /// <summary>
        /// Only in the Gin state: puts the world canvas back on the Default layer, hides the
        /// gesture and the notification, whose closeAction GinStateCallback performs the knock, and
        /// hides the leave button until CardLayoffStateAction shows it again. Completion is tracked
        /// and tutorialEndSignal dispatched here, before the meld screen steps.
        /// </summary>
        public void GinButtonPressed()
        {
            if (stateMachine.currentState == TutorialStateMachine.TutorialState.Gin)
            {
                int layerIndex = LayerMask.NameToLayer("Default");
                gameView.worldCanvas.transform.SetTransformLayer(layerIndex);
                HandGesture.Remove(gameHud.overlayCanvas);
                view.tutorialNotificationView.Hide();
                view.leaveButton.gameObject.SetActive(false);
                analyticsService.TrackEvent(AnalyticsConstants.ADJUST_TUTORIAL_COMPLETE);
                tutorialEndSignal.Dispatch();
            }
        }

        /// <summary>
        /// The knock discards card 46, which is in the scripted starting hand. The opponent panel
        /// is returned to its original parent first, and the complete action advances without the
        /// usual delay.
        /// </summary>
        void GinStateCallback()
        {
            var playResponse = new PlayResponse();
            playResponse.throwCard = 46;

            gameHud.bottomPanel.SetActive(false);

            // Only the opponent panel entry is restored here; the hand, deck, pile and button
            // entries stay lifted.
            foreach(TutorialObject tObject in tutorialObjects) {
                if(tObject.tObject == gameHud.opponentPlayerView.gameObject) {
                    ResetTutorialObject(tObject);
                }
            }

            System.Action completeAction = () => {
                stateMachine.MoveToNextState();
            };
            gameView.OnPlayerKnock(playResponse, completeAction);
        }

        void CardLayoffStateAction()
        {
            // Shows the leave button again after GinButtonPressed hid it.
            view.leaveButton.gameObject.SetActive(true);

            // We're preparing our finish response which server should send after knock. 
            var response = "{\"command\":4005,\"command_name\":\"CLIENT_ROUND_FINISH\",\"error_code\":0,\"roundResult\":{\"scores\":{\"scores\":[0,109],\"scoreType\":\"GIN\"},\"hands\":[{\"validPiles\":[],\"leftCards\":[4,31,33,9,49,23,50,35,52,39],\"removedCards\":[],\"sum\":80},{\"validPiles\":[{\"attachedCards\":[],\"sequenceType\":1,\"cards\":[1,2,3]},{\"attachedCards\":[],\"sequenceType\":1,\"cards\":[18,19,20,21]},{\"attachedCards\":[],\"sequenceType\":0,\"cards\":[38,12,51]}],\"leftCards\":[],\"removedCards\":[],\"sum\":0}],\"meltUser\":1620908404852450},\"nextRound\":600}";
            // Scripted finish response with a GIN score type, scores of 0 and 109, and the two
            // final hands used by the meld screen.
            var roundFinishResponse = JsonUtility.FromJson<RoundFinishResponse>(response);
            // The stored meltUser is replaced with the current user's uid before the response is
            // placed in the model.
            roundFinishResponse.roundResult.meltUser = userModel.user.uid;
            gameModel.roundFinishResponse = roundFinishResponse;
            gameModel.GameState = FsmState.MELD_START;
            // Mirrors the scores [0, 109] in the response; 109 equals the 84 points shown in
            // DeadwoodDisplay plus the 25 point gin bonus shown in the GinAnimation step.
            gameModel.Player.score = 109;
            gameModel.Opponent.score = 0;

            // Clear all cards from hand.
            foreach(TutorialObject tObject in tutorialObjects) {
                if(tObject.tObject == gameView.hand.gameObject) {
                    ResetTutorialObject(tObject);
                }
            }

            gameMediator.HandleEndRound();            
        }

        /// <summary>
        /// Advances immediately, with no delay, when the meld screen reports the layoff phase as
        /// done.
        /// </summary>
        public void CardLayoffFinished()
        {
            stateMachine.MoveToNextState();
        }

        void DeadwoodDisplayStateAction()
        {
            view.tutorialNotificationView.Reset();
            view.tutorialNotificationView.HideInfoText();
            // Fixed figures: the player's deadwood 0, the opponent's 84, and a result of 84 for
            // the player.
            view.tutorialNotificationView.calculationText.Set("SO LET'S CALCULATE ALL THE POINTS", "YOUR DEADWOOD", "0", Color.white, "HER DEADWOOD", "84", Color.red, "84", Color.green);
            view.tutorialNotificationView.greenButtonText.text = "GOT IT";
            view.tutorialNotificationView.closeAction = DeadwoodDisplayFinished;
            view.tutorialNotificationView.Present();
            // Starts the meld screen balloons; GinAnimationStateAction later continues them with
            // ContinueTutorialBalloons.
            meldMediator.ShowTutorialBalloons();
        }

        void DeadwoodDisplayFinished()
        {
            stateMachine.MoveToNextState();
        }

        void LayoffInfoStateAction()
        {
            view.tutorialNotificationView.Reset();
            view.tutorialNotificationView.infoText.text = "OMG...I almost forgot to explain the <color=red>\"LAY OFF\"</color> rule.\nThe opponent is allowed to lay off any of their cards that extend the sets and runs laid down by the knocker.";
            view.tutorialNotificationView.greenButtonText.text = "GOT IT";
            view.tutorialNotificationView.closeAction = LayoffInfoFinished;
            view.tutorialNotificationView.Present();
        }

        void LayoffInfoFinished()
        {
            stateMachine.MoveToNextState();
        }

        /// <summary>
        /// The final notification is built inside completeAction, so it appears only once
        /// ContinueTutorialBalloons calls it; its sum reads 84 plus the 25 gin bonus, 109 in total.
        /// </summary>
        void GinAnimationStateAction()
        {
            System.Action completeAction = () =>
            {
                view.tutorialNotificationView.Reset();
                view.tutorialNotificationView.HideInfoText();
                view.tutorialNotificationView.avatar.sprite = view.tutorialNotificationView.happySprite;
                view.tutorialNotificationView.calculationText.Set("CONGRATS! YOU WON BY REACHING DETERMINED GAME POINTS", "GIN BONUS", "25", Color.green, "SCORE", "84", Color.green, "109", Color.green);
                view.tutorialNotificationView.greenButtonText.text = "FIND\nTABLE";
                view.tutorialNotificationView.closeAction = GinAnimationFinished;
                view.tutorialNotificationView.Present();
            };

            // Start balloon animation sequence.
            meldMediator.ContinueTutorialBalloons(completeAction);
        }

        void GinAnimationFinished()
        {
            stateMachine.MoveToNextState();
        }

        /// <summary>
        /// The order matters: ResetComponents clears the tutorial flag and restores settings before
        /// the meld mediator switches to the game screen and PlayNowRequestSignal asks for a real
        /// game.
        /// </summary>
        void PlayNowStateAction()
        {
            TutorialWarningPopup.InformTutorialEnd();

            ResetComponents();

            // Start actual Gin Rummy game
            meldMediator.SwitchToGameScreen();
            PlayNowRequestSignal.Dispatch();
        }

        // Turn timer
        void TimerTurn(bool isMyTurn)
        {
            // First clear if there is turn timer pause request.
            ResetTurnTimerPause();    

            // Start times green countdown now.
            gameView.timer.Turn(isMyTurn, 15, true);

            // Set pause to make turn timer stop before timer run out.
            SetTurnTimerPause();
        }        

        /// <summary>
        /// Any earlier pause is stopped first, so only one pending stop exists at a time. TimerTurn
        /// passes 15 to gameView.timer.Turn and PauseTurnTimer ends the countdown 6 seconds later,
        /// before the turn runs out during the tutorial.
        /// </summary>
        void SetTurnTimerPause()
        {
            ResetTurnTimerPause();        
            pauseTurnTimer = PauseTurnTimer();
            StartCoroutine(pauseTurnTimer);
        }

        /// <summary>
        /// Does nothing when no pause is pending; otherwise stops the coroutine and clears the
        /// handle so the next call starts fresh.
        /// </summary>
        void ResetTurnTimerPause()
        {
            if (pauseTurnTimer == null) {
                return;
            }
            StopCoroutine(pauseTurnTimer);
            pauseTurnTimer = null;
        }

        // Before timer run out
        IEnumerator PauseTurnTimer()
        {
            yield return new WaitForSeconds(6);
            gameView.timer.EndCountdown();
        }

        /// <summary>
        /// Objects without a RectTransform count as world objects: they keep their parent and move
        /// to the Tutorial layer, with the old layer saved. UI objects are moved under
        /// parentCanvas, saving the previous parent and canvas. SetParent keeps world position
        /// unless the move goes from a non-overlay canvas into an overlay canvas; moving from a
        /// camera-space canvas into a screen-space overlay canvas therefore passes false and keeps
        /// the local values.
        /// </summary>
        void SetTutorialObject(GameObject frontObject, Canvas parentCanvas)
        {
            var obj = new TutorialObject();
            obj.tObject = frontObject;

            // GameObject is World component.
            var rectTransform = frontObject.GetComponent<RectTransform>();
            if (rectTransform == null) {
                obj.formerLayerLevel = frontObject.layer;
                int layerIndex = LayerMask.NameToLayer("Tutorial");
                frontObject.transform.SetTransformLayer(layerIndex);

            // GameObject is UI component.
            } else {
                // Set front object's parent to tutorial canvas. 
                var formerCanvas = frontObject.GetComponentInParent<Canvas>();
                obj.formerParentCanvas = formerCanvas;
                obj.formerParent = frontObject.transform.parent;
                obj.parentCanvas = parentCanvas;

                frontObject.transform.SetParent(parentCanvas.gameObject.transform, formerCanvas.renderMode == RenderMode.ScreenSpaceOverlay || parentCanvas.renderMode != RenderMode.ScreenSpaceOverlay);
            }

            tutorialObjects.Add(obj);
        }

        /// <summary>
        /// formerParent is set only in the UI branch of SetTutorialObject, so a null value restores
        /// the saved layer. Otherwise the object goes back under its former parent with the same
        /// worldPositionStays rule, now comparing the former canvas with the tutorial canvas. The
        /// entry stays in tutorialObjects afterwards.
        /// </summary>
        void ResetTutorialObject(TutorialObject tutorialObject)
        {
            // Set back to world
            if (tutorialObject.formerParent == null) {
                tutorialObject.tObject.transform.SetTransformLayer(tutorialObject.formerLayerLevel);

            } else {
                // Set front object's parent back
                tutorialObject.tObject.transform.SetParent(tutorialObject.formerParent, tutorialObject.formerParentCanvas.renderMode == RenderMode.ScreenSpaceOverlay || tutorialObject.parentCanvas.renderMode != RenderMode.ScreenSpaceOverlay);
            }
        }
    }
}
