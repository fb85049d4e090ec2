/*
 * Shows one-off onboarding overlays in the lobby and during a gin rummy game: a dimming mask, a
 * text prompt and an optional hand animation, with chosen UI or scene objects lifted above the
 * mask. Injected signals drive it: lobby and pick-turn signals show prompts directly, while turn
 * changes start coroutines that show the discard and sort prompts after a delay. ShowTutorial and
 * HideTutorial share currentTutorialType and the tutorialObjects list, so only one overlay exists
 * at a time and hiding restores every lifted object before the list is cleared. Completion is
 * remembered through PlayerPrefs flags loaded in Awake, and mandatory tutorials are recorded by
 * player actions rather than by being shown.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Collections;
using Object = UnityEngine.Object;
using System.Collections.Generic;
using TMPro;
using net.fendenor.ginrummy.util;

namespace net.fendenor.ginrummy
{
    public class TutorialManager : strange.extensions.mediation.impl.View
    {
        /// <summary>
        /// Value written to PlayerPrefs to mark a tutorial as done; PlayerPrefs.GetInt returns 0
        /// for a missing key, so a tutorial never saved reads as not shown.
        /// </summary>
        private const int keySaved = 1;
        /// <summary>
        /// PlayerPrefs keys, one per tutorial, read in Awake and written by SetTutorialPlayed.
        /// </summary>
        private const string playNowTutorialKey = "PlayNowTutorialKey";
        private const string cardPickTutorialKey = "CardPickTutorialKey";
        private const string cardThrowTutorialKey = "CardThrowTutorialKey";
        private const string cardDragTutorialKey = "CardDragTutorialKey";
        private const string searchingOpponentTutorialKey = "SearchingOpponentTutorialKey";
        private const string firstTurnTutorialKey = "FirstTurnTutorialKey";

        /// <summary>
        /// None means no overlay is up; ShowTutorial requires it before showing anything, and
        /// HideTutorial treats it as "hide whatever is current".
        /// </summary>
        private enum TutorialType
        {
            None,
            PlayNow,
            CardPick,
            CardThrow,
            CardDrag,
            SearchingOpponent,
            FirstTurn,
        };

        /// <summary>
        /// In-memory copies of the saved flags; a true flag stops the matching prompt from being
        /// shown or scheduled.
        /// </summary>
        private bool isPlayNowTutorialDisplayed = false;
        private bool isCardPickTutorialDisplayed = false;
        private bool isCardThrowTutorialDisplayed = false;
        private bool isCardDragTutorialDisplayed = false;
        private bool isSearchingOpponentTutorialDisplayed = false;
        private bool isFirstTurnTutorialDisplayed = false;

        [Inject]
        public UserModel userModel { get; set; }

        [Inject]
        public GameModel gameModel { get; set; }
        
        [Inject]
        public signals.LobbyPlayNowRequestSignal playNowRequestSignal { get; set; }

        [Inject]
        public signals.DisplayPlayNowTutorialSignal displayPlayNowTutorialSignal { get; set; }

        [Inject]
        public signals.MyPickTurnStartedSignal myPickTurnStartedSignal { get; set; }

        [Inject]
        public signals.MyPickTurnEndedSignal myPickTurnEndedSignal { get; set; }

        [Inject]
        public signals.TurnChangeSignal turnChangeSignal { get; set; }
        
        [Inject]
        public signals.HandCardBeganDraggingSignal handCardBeganDraggingSignal { get; set; }

        [Inject]
        public signals.PlayerThrewCardSignal playerThrewCardSignal { get; set; }

        [Inject]
        public signals.PlayerPressedSortButtonSignal playerPressedSortButtonSignal { get; set; }

        [Inject]
        public signals.UserJoinedSignal userJoinedSignal { get; set; }

        [Inject]
        public signals.CardIndexChangedByDraggingSignal cardIndexChangedByDraggingSignal { get; set; }

        /// <summary>
        /// Scene references assigned in the inspector; pile must be set before Awake, which reads
        /// its Pile component.
        /// </summary>
        public LobbyScreenView.Carousel carousel;
        public GameObject pile;
        public GameObject deck;
        public GameObject passButton;
        public Canvas gameBackgroundCanvas;
        public Canvas gameForegroundCanvas;
        public GameObject groupButtonObject;
        public GameObject runButtonObject;
        /// <summary>
        /// ShowTutorial does nothing while this is false; Awake sets it to true whatever the
        /// inspector holds.
        /// </summary>
        public bool tutorialsEnabled = false;

        [Inject]
        public LobbyModel lobbyModel { get; set; }
        
        /// <summary>
        /// Overlay pieces created by ShowTutorial and destroyed by HideTutorial; only one set
        /// exists at a time because ShowTutorial refuses to run while currentTutorialType is not
        /// None.
        /// </summary>
        private GameObject mask;
        private GameObject animationObject;
        private GameObject textObject;
        /// <summary>
        /// Handles of the pending delayed coroutines, kept so the next turn change can stop the
        /// previous wait before starting another.
        /// </summary>
        private IEnumerator cardThrowWait;
        private IEnumerator cardDragWait;
        private TutorialType currentTutorialType = TutorialType.None;
        /// <summary>
        /// Records of objects moved above the mask, each holding what is needed to put it back;
        /// HideTutorial restores them all, then clears the list.
        /// </summary>
        private List<TutorialObject> tutorialObjects = new List<TutorialObject>();
        /// <summary>
        /// Tutorials the player cannot dismiss by tapping the mask and that ShowTutorial does not
        /// mark as played when they appear.
        /// </summary>
        private TutorialType[] mandatoryTutorials = {TutorialType.FirstTurn, TutorialType.CardPick, TutorialType.CardThrow};
        
        [Inject]
        public signals.HideTutorialSignal hideTutorialSignal { get; set; }

        private game.Pile pileScript;
        /// <summary>
        /// While a game is in progress, limits tutorials to one per turn; set by ShowTutorial and
        /// cleared by OnTurnChange.
        /// </summary>
        private bool isTutorialDisplayedInCurrentTurn = false;
        /// <summary>
        /// Set when the pick phase ends and read by CardThrowWait, so the discard prompt only
        /// appears once a card has been taken this turn.
        /// </summary>
        private bool isCardPickedInCurrentTurn = false;

        private bool IsMandatoryTutorial(TutorialType tutorialType)
        {
            return Array.IndexOf(mandatoryTutorials, tutorialType) >= 0;
        }

        /// <summary>
        /// Loads each tutorial's saved flag, caches the Pile component used by the pick and discard
        /// prompts, and switches tutorials on.
        /// </summary>
        protected override void Awake()
        {
            base.Awake();
            isPlayNowTutorialDisplayed = PlayerPrefs.GetInt(playNowTutorialKey) == keySaved;
            isCardPickTutorialDisplayed = PlayerPrefs.GetInt(cardPickTutorialKey) == keySaved;
            isCardThrowTutorialDisplayed = PlayerPrefs.GetInt(cardThrowTutorialKey) == keySaved;
            isCardDragTutorialDisplayed = PlayerPrefs.GetInt(cardDragTutorialKey) == keySaved;
            isSearchingOpponentTutorialDisplayed = PlayerPrefs.GetInt(searchingOpponentTutorialKey) == keySaved;
            isFirstTurnTutorialDisplayed = PlayerPrefs.GetInt(firstTurnTutorialKey) == keySaved;

            pileScript = pile.GetComponent<game.Pile>();
            tutorialsEnabled = true;
        }

        /// <summary>
        /// Subscribes the handlers to the injected signals; the hide signal passes None, which
        /// clears whichever tutorial is current.
        /// </summary>
        [PostConstruct]
        public void PostConstruct()
        {
            playNowRequestSignal.AddListener(OnPlayNowRequest);
            displayPlayNowTutorialSignal.AddListener(OnDisplayPlayNowTutorial);
            myPickTurnStartedSignal.AddListener(OnMyPickTurnStarted);
            myPickTurnEndedSignal.AddListener(OnMyPickTurnEnded);
            turnChangeSignal.AddListener(OnTurnChange);
            handCardBeganDraggingSignal.AddListener(OnHandCardBeganDragging);
            playerThrewCardSignal.AddListener(OnPlayerThrewCard);
            playerPressedSortButtonSignal.AddListener(OnPlayerPressedSortButton);
            cardIndexChangedByDraggingSignal.AddListener(OnCardIndexChangedByDragging);
            hideTutorialSignal.AddListener(() => HideTutorial(TutorialType.None));
        }
        
        /// <summary>
        /// Tapping the dim mask closes an optional tutorial; a mandatory one stays until the game
        /// event that hides it.
        /// </summary>
        private void OnMaskClick () {
            if (IsMandatoryTutorial(currentTutorialType))
                return;
            HideTutorial(TutorialType.None);
        }

        /// <summary>
        /// Marks every tutorial done for this instance only; nothing is written to PlayerPrefs, so
        /// the next Awake reads the saved values again.
        /// </summary>
        public void SetAllTutorialsPlayed()
        {
            isPlayNowTutorialDisplayed = true;
            isCardPickTutorialDisplayed = true;
            isCardThrowTutorialDisplayed = true;
            isCardDragTutorialDisplayed = true;
            isSearchingOpponentTutorialDisplayed = true;
            isFirstTurnTutorialDisplayed = true;
        }

        /// <summary>
        /// Saves the flag and updates the cached copy; None matches no case and does nothing, which
        /// OnMyPickTurnEnded relies on when no tutorial is shown.
        /// </summary>
        private void SetTutorialPlayed (TutorialType tutorialType) {
            switch (tutorialType) { 
                
                case TutorialType.PlayNow:
                    PlayerPrefs.SetInt(playNowTutorialKey, keySaved);
                    isPlayNowTutorialDisplayed = true;
                    break;

                case TutorialType.CardPick:
                    PlayerPrefs.SetInt(cardPickTutorialKey, keySaved);
                    isCardPickTutorialDisplayed = true;
                    break;
                
                case TutorialType.CardThrow:
                    PlayerPrefs.SetInt(cardThrowTutorialKey, keySaved);
                    isCardThrowTutorialDisplayed = true;
                    break;
                
                case TutorialType.CardDrag:
                    PlayerPrefs.SetInt(cardDragTutorialKey, keySaved);
                    isCardDragTutorialDisplayed = true;
                    break;
                
                case TutorialType.SearchingOpponent:
                    PlayerPrefs.SetInt(searchingOpponentTutorialKey, keySaved);
                    isSearchingOpponentTutorialDisplayed = true;
                    break;

                case TutorialType.FirstTurn:
                    PlayerPrefs.SetInt(firstTurnTutorialKey, keySaved);
                    isFirstTurnTutorialDisplayed = true;
                    break;
            }
        }

        /// <summary>
        /// Builds an overlay: mask on maskCanvas, each front object lifted to frontObjectCanvas so
        /// it renders above the mask, then text and animation on that same canvas.
        /// </summary>
        private void ShowTutorial(TutorialComponents tutorialComponents, TutorialAnimation tutorialAnimation, TutorialText tutorialText, TutorialType tutorialType)
        {
            // Since && binds tighter than ||, the per-turn limit applies only while a game is in
            // progress; outside a game only the enabled flag and current type are checked.
            if(!tutorialsEnabled || currentTutorialType != TutorialType.None || gameModel.IsGameInProgress() && isTutorialDisplayedInCurrentTurn)
                return;
            AddMask(tutorialComponents.maskCanvas);
            foreach (var frontObject in tutorialComponents.frontObjects)
                SetTutorialObject(frontObject, tutorialComponents.frontObjectCanvas);
            AddText(tutorialText, tutorialComponents.frontObjectCanvas);
            AddAnimation(tutorialAnimation, tutorialComponents.frontObjectCanvas);
            // Optional tutorials count as seen as soon as they appear; mandatory ones wait for the
            // player action handled in the signal callbacks.
            if (!IsMandatoryTutorial(tutorialType))
                SetTutorialPlayed(tutorialType);
            currentTutorialType = tutorialType;
            isTutorialDisplayedInCurrentTurn = true;
        }

        /// <summary>
        /// A specific type tears down only if it matches the current one, so a handler can close
        /// its own prompt without removing another; None tears down unconditionally.
        /// </summary>
        private void HideTutorial(TutorialType tutorialType)
        {
            // The lobby flag is cleared for PlayNow even when another tutorial is current.
            if (tutorialType == TutorialType.PlayNow)
                lobbyModel.IsPlayNowTutorialActive = false;
            if (tutorialType == TutorialType.None || tutorialType == currentTutorialType) {
                // Objects are restored before the list is cleared, otherwise their original
                // parents and layers would be lost.
                foreach (var tutorialObject in tutorialObjects)
                    ResetTutorialObject(tutorialObject);
                RemoveMask();
                RemoveAnimation();
                RemoveText();
                tutorialObjects.Clear();
                currentTutorialType = TutorialType.None;
            }
        }

        /// <summary>
        /// Lifts one object above the mask and records how to undo it; objects without a
        /// RectTransform are scene objects and switch to the "Tutorial" layer, UI objects are
        /// reparented under the tutorial canvas.
        /// </summary>
        private void SetTutorialObject(GameObject frontObject, Canvas parentCanvas)
        {
            var tutorialObject = new TutorialObject();
            tutorialObject.tObject = frontObject;
            var frontObjectTransform = frontObject.GetComponent<RectTransform>();
            if (frontObjectTransform == null)
            {
                tutorialObject.formerLayerLevel = frontObject.layer;
                var tutorialLayer = LayerMask.NameToLayer("Tutorial");
                util.ViewUtil.SetTransformLayer(frontObject.transform, tutorialLayer);
            }
            else
            {
                Canvas frontObjectCanvas = frontObject.GetComponentInParent<Canvas>();
                tutorialObject.formerParentCanvas = frontObjectCanvas;
                tutorialObject.formerParent = frontObject.transform.parent;
                tutorialObject.parentCanvas = parentCanvas;
                // worldPositionStays is false only when moving from a non-overlay canvas into an
                // overlay one: overlay to overlay gives true, camera or world space to overlay
                // gives false, anything to non-overlay gives true.
                frontObject.transform
                    .SetParent(parentCanvas.gameObject.transform,
                        frontObjectCanvas.renderMode == RenderMode.ScreenSpaceOverlay
                        || parentCanvas.renderMode != RenderMode.ScreenSpaceOverlay);
                
                
            }
            
            tutorialObjects.Add(tutorialObject);
        }

        /// <summary>
        /// A null formerParent identifies a layer-switched object, so its old layer is restored;
        /// otherwise it returns to its old parent using the same worldPositionStays rule as the
        /// move.
        /// </summary>
        private void ResetTutorialObject(TutorialObject tutorialObject)
        {
            if (tutorialObject.formerParent == null)
            {
                util.ViewUtil.SetTransformLayer(tutorialObject.tObject.transform, tutorialObject.formerLayerLevel);
            }
            else
            {
                tutorialObject.tObject.transform.SetParent(tutorialObject.formerParent, 
                    tutorialObject.formerParentCanvas.renderMode == RenderMode.ScreenSpaceOverlay 
                    || tutorialObject.parentCanvas.renderMode != RenderMode.ScreenSpaceOverlay);
            }
        }

        /// <summary>
        /// Creates a full-screen black image at 66% alpha whose taps go to OnMaskClick, plus a
        /// child instance of the TutorialLens resource.
        /// </summary>
        private void AddMask(Canvas parentCanvas)
        {
            mask = new GameObject();
            mask.name = "TutorialMask";
            var image = mask.AddComponent<Image>();
            image.color = util.ViewUtil.GetColorWithAlpha(Color.black, 0.66f);
            var popupTouchReceiver = mask.AddComponent<PopupTouchReceiver>();
            popupTouchReceiver.onScreenTouch += OnMaskClick;
            var maskRect = mask.GetComponent<RectTransform>();
            // Anchors 0 to 1 with zero sizeDelta stretch the mask to fill its parent canvas at any
            // resolution.
            maskRect.anchorMin = Vector2.zero;
            maskRect.anchorMax = Vector2.one;
            maskRect.sizeDelta = Vector2.zero;
            // Parented with worldPositionStays false so the stretch anchors apply inside the
            // canvas.
            mask.transform.SetParent(parentCanvas.gameObject.transform, false);
            
            var circleCutObject = (GameObject)Resources.Load("TutorialLens");
            var cutObject = Instantiate(circleCutObject);
            cutObject.transform.SetParent(mask.transform, false);
        }

        private void RemoveMask()
        {
            // Destroying the mask also destroys the lens child.
            Destroy(mask);
        }

        /// <summary>
        /// Adds nothing for None or an unmapped type; otherwise the prefab sits under an empty
        /// parent that is attached with worldPositionStays false, so offset becomes its local
        /// position on the canvas, e.g. (40, -210) places the hand 40 right and 210 down from the
        /// canvas origin.
        /// </summary>
        private void AddAnimation(TutorialAnimation tutorialAnimation, Canvas parentCanvas)
        {
            if (tutorialAnimation.type == AnimationType.None)
                return;
            var animationPrefab = AnimationPrefabFromType(tutorialAnimation.type);
            if (animationPrefab == null)
                return;
            var animObj = Instantiate(animationPrefab);
            animObj.name = "HandAnimation";
            animationObject = new GameObject();
            animationObject.name = "ParentHandAnimation";
            animationObject.transform.position = tutorialAnimation.offset;
            animObj.transform.SetParent(animationObject.gameObject.transform, false);
            animationObject.transform.SetParent(parentCanvas.gameObject.transform, false);
        }

        /// <summary>
        /// Maps an animation type to its Resources prefab; any other value yields null, which
        /// AddAnimation treats as no animation.
        /// </summary>
        private GameObject AnimationPrefabFromType(AnimationType animType)
        {
            if (animType == AnimationType.Tap)
                return (GameObject)Resources.Load("HandTap");
            else if (animType == AnimationType.SwipeDown)
                return (GameObject)Resources.Load("HandSwipeDown");
            else if (animType == AnimationType.SwipeUp)
                return (GameObject)Resources.Load("HandSwipeUp");
            else if (animType == AnimationType.SwipeHorizontally)
                return (GameObject)Resources.Load("HandSwipeHorizontally");
            return null;
        }

        private void RemoveAnimation()
        {
            Destroy(animationObject);
        }
        
        /// <summary>
        /// Instantiates the TutorialText resource, sets the message and anchored position, then
        /// parents without keeping world position so the anchored position holds; callers pass
        /// canvas size times (0, 0.43), e.g. a 1080x1920 canvas gives (0, 825.6).
        /// </summary>
        private void AddText(TutorialText tutorialText, Canvas parentCanvas)
        {
            var textTutorialObject = (GameObject)Resources.Load("TutorialText");
            textObject = Instantiate(textTutorialObject);
            var tmpTextObject = textObject.GetComponent<TextMeshProUGUI>();
            tmpTextObject.text = tutorialText.message;
            var tmpTextObjectTransform = textObject.GetComponent<RectTransform>();
            tmpTextObjectTransform.anchoredPosition = tutorialText.position;
            textObject.transform.SetParent(parentCanvas.gameObject.transform, false);
        }

        private void RemoveText()
        {
            Destroy(textObject);
        }

        /// <summary>
        /// Pressing play now closes the PlayNow overlay if it is up and records it as played even
        /// if it never appeared.
        /// </summary>
        private void OnPlayNowRequest (int lr)
        {
            HideTutorial(TutorialType.PlayNow);
            SetTutorialPlayed(TutorialType.PlayNow);
        }

        /// <summary>
        /// Skips when already seen or while the screen is touched or the left mouse button is held;
        /// otherwise highlights the first button and the play-now text of the carousel's front
        /// room.
        /// </summary>
        private void OnDisplayPlayNowTutorial()
        {
            if (isPlayNowTutorialDisplayed || Input.touchCount > 0 || Input.GetMouseButton(0))
                return;

            LobbyRoom lobbyRoom = (LobbyRoom) carousel.controller.GetFrontItem();
            var playNowButton = lobbyRoom.buttons[0];
            var playText = lobbyRoom.playNowText;
            var lobbyRoomCanvas = playNowButton.GetComponentInParent<Canvas>();
            var tutorialText = new TutorialText("TAP TO \"PLAY NOW\" TO START A GAME.", ViewUtil.GetCanvasSize() * new Vector2(0.0f, 0.43f));
            var tutorialAnimation = new TutorialAnimation(AnimationType.Tap, null, new Vector2(40, -210));
            var tutorialComponents = new TutorialComponents(new GameObject[] { playNowButton, playText }, lobbyRoomCanvas, lobbyRoomCanvas);
            ShowTutorial(tutorialComponents, tutorialAnimation, tutorialText, TutorialType.PlayNow);
            // Set after ShowTutorial returns; HideTutorial(PlayNow) clears it again.
            lobbyModel.IsPlayNowTutorialActive = true;
        }

        /// <summary>
        /// A visible pass button marks the first-turn choice between passing and taking the face-up
        /// card, so that prompt is used; otherwise the normal pick prompt.
        /// </summary>
        private void OnMyPickTurnStarted()
        {
            isCardPickedInCurrentTurn = false;
            if (passButton.activeInHierarchy)
                DisplayFirstTurnTutorial();
            else
                DisplayCardPickTutorial();
        }

        private void DisplayFirstTurnTutorial()
        {
            if (isFirstTurnTutorialDisplayed)
                return;
            var tutorialText = new TutorialText("TAP TO \"PASS\" or \"FACE UP CARD\" TO COMPLETE YOUR FIRST TURN.", ViewUtil.GetCanvasSize() * new Vector2(0.0f, 0.43f));
            var tutorialAnimation = new TutorialAnimation(AnimationType.None, null, new Vector2());
            var tutorialComponents = new TutorialComponents(new GameObject[] {pile, passButton}, gameForegroundCanvas, gameBackgroundCanvas);
            ShowTutorial(tutorialComponents, tutorialAnimation, tutorialText, TutorialType.FirstTurn);
        }

        /// <summary>
        /// With the pile enabled both pile and deck are highlighted with the two-choice message;
        /// otherwise only the deck.
        /// </summary>
        private void DisplayCardPickTutorial()
        {
            if (isCardPickTutorialDisplayed)
                return;
            var isPileEnabled = pileScript.isEnabled;
            var cardPickMessage = isPileEnabled ? "TAP TO \"FACE UP CARD\" or \"FACE DOWN CARD\"" : "TAP TO \"FACE DOWN CARD\"";
            var tutorialText = new TutorialText(cardPickMessage, ViewUtil.GetCanvasSize() * new Vector2(0.0f, 0.43f));
            var tutorialAnimation = new TutorialAnimation(AnimationType.SwipeDown, null, new Vector2());
            var gameObjects = isPileEnabled ? new[] {pile, deck} : new[] {deck};
            var tutorialComponents = new TutorialComponents(gameObjects, gameForegroundCanvas, gameBackgroundCanvas);
            ShowTutorial(tutorialComponents, tutorialAnimation, tutorialText, TutorialType.CardPick);
        }

        /// <summary>
        /// Records the current mandatory pick prompt only when the player picked without auto-play;
        /// both hides are targeted, so any other tutorial stays up.
        /// </summary>
        private void OnMyPickTurnEnded(bool isAutoPlay)
        {
            if (!isAutoPlay)
                SetTutorialPlayed(currentTutorialType);
            HideTutorial(TutorialType.FirstTurn);
            HideTutorial(TutorialType.CardPick);
            isCardPickedInCurrentTurn = true;
        }
        
        /// <summary>
        /// Starting a drag only closes the sort prompt; it is recorded as played once
        /// OnCardIndexChangedByDragging reports a card actually moved.
        /// </summary>
        private void OnHandCardBeganDragging()
        {
            HideTutorial(TutorialType.CardDrag);
        }

        /// <summary>
        /// Discarding records the discard tutorial; its overlay is closed by CheckCardThrow on the
        /// next turn change.
        /// </summary>
        private void OnPlayerThrewCard()
        {
            SetTutorialPlayed(TutorialType.CardThrow);
        }

        /// <summary>
        /// Using the sort button counts as having learned sorting.
        /// </summary>
        private void OnPlayerPressedSortButton()
        {
            HideTutorial(TutorialType.CardDrag);
            SetTutorialPlayed(TutorialType.CardDrag);
        }

        private void OnCardIndexChangedByDragging()
        {
            SetTutorialPlayed(TutorialType.CardDrag);
        }
        
        /// <summary>
        /// The checks run before the per-turn flags reset; the prompts they schedule show later and
        /// therefore see the reset flags.
        /// </summary>
        private void OnTurnChange(TurnChangeResponse turnChangeResponse)
        {
            CheckCardThrow(turnChangeResponse);
            CheckCardDrag(turnChangeResponse);
            isTutorialDisplayedInCurrentTurn = false;
            isCardPickedInCurrentTurn = false;
        }

        /// <summary>
        /// On the local player's turn, restarts the wait so the discard prompt shows 10 seconds
        /// before the turn time runs out, e.g. 30 remaining seconds gives a 20 second wait; on the
        /// opponent's turn the wait is cancelled and the prompt closed.
        /// </summary>
        private void CheckCardThrow(TurnChangeResponse turnChangeResponse)
        {
            if (turnChangeResponse.turnInfo.currentPlayerId == userModel.user.uid)
            {
                if (isCardThrowTutorialDisplayed)
                    return;
                StopCardThrowWait();
                cardThrowWait = CardThrowWait(turnChangeResponse.turnInfo.remainingSeconds - 10);
                StartCoroutine(cardThrowWait);
            }
            else
            {
                StopCardThrowWait();
                HideTutorial(TutorialType.CardThrow);
            }
        }

        private void StopCardThrowWait()
        {
            if (cardThrowWait != null)
            {
                StopCoroutine(cardThrowWait);
                cardThrowWait = null;
            }
        }

        /// <summary>
        /// Gives up if no card was picked by then; ShowTutorial's one-per-turn limit also
        /// suppresses it when the pick prompt already appeared this turn.
        /// </summary>
        private IEnumerator CardThrowWait(int waitTime)
        {
            yield return new WaitForSeconds(waitTime);
            if (!isCardPickedInCurrentTurn)
                yield break;
            var tutorialText = new TutorialText("DRAG & DROP A CARD TO DISCARD.", ViewUtil.GetCanvasSize() * new Vector2(0.0f, 0.43f));
            var tutorialAnimation = new TutorialAnimation(AnimationType.SwipeUp, null, new Vector2());
            var tutorialComponents = new TutorialComponents(new[] { pile, deck, pileScript.hand.gameObject }, gameForegroundCanvas, gameBackgroundCanvas);
            ShowTutorial(tutorialComponents, tutorialAnimation, tutorialText, TutorialType.CardThrow);
        }
        
        /// <summary>
        /// Schedules the sort prompt during the opponent's turns from turnId 3 on, e.g. turnId 3 on
        /// the opponent's turn schedules it; the local player's turns and turnIds 1 and 2 cancel
        /// and close it.
        /// </summary>
        private void CheckCardDrag(TurnChangeResponse turnChangeResponse)
        {
            if (turnChangeResponse.turnInfo.currentPlayerId != userModel.user.uid
                && turnChangeResponse.turnInfo.turnId > 2)
            {
                if (isCardDragTutorialDisplayed)
                    return;
                StopCardDragWait();
                cardDragWait = CardDragWait();
                StartCoroutine(cardDragWait);
            }
            else
            {
                StopCardDragWait();
                HideTutorial(TutorialType.CardDrag);
            }
        }

        private void StopCardDragWait()
        {
            if (cardDragWait != null)
            {
                StopCoroutine(cardDragWait);
                cardDragWait = null;
            }
        }

        /// <summary>
        /// After 2 seconds, highlights the run and group buttons with a horizontal swipe animation.
        /// </summary>
        private IEnumerator CardDragWait()
        {
            yield return new WaitForSeconds(2.0f);
            var tutorialText = new TutorialText("TAP AND SWIPE RIGHT OR LEFT TO SORT YOUR CARDS.", ViewUtil.GetCanvasSize() * new Vector2(0.0f, 0.43f));
            var tutorialAnimation = new TutorialAnimation(AnimationType.SwipeHorizontally, null, new Vector2());
            var tutorialComponents = new TutorialComponents(new[] { runButtonObject, groupButtonObject }, gameForegroundCanvas, gameBackgroundCanvas);
            ShowTutorial(tutorialComponents, tutorialAnimation, tutorialText, TutorialType.CardDrag);
        }
    }
}
