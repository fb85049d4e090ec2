/*
 * Shows one tutorial overlay at a time for the local player during a card game, driven by injected
 * game signals. Turn and pick signals decide which tutorial to try, and coroutines delay some
 * tutorials relative to the time left in a turn. ShowTutorial dims the screen with a mask, brings
 * chosen objects in front of it, adds text and a hand animation, and records the active type;
 * HideTutorial restores the moved objects and removes the overlay. Per-tutorial seen flags are
 * loaded from PlayerPrefs in Awake and written by SetTutorialPlayed. Per-turn and per-round flags
 * keep a running game to one tutorial per turn and one round-level tutorial per game.
 */
using System.Collections;
using System.Collections.Generic;
using strange.extensions.mediation.impl;
using net.fendenor.ginrummy.signals;
using net.fendenor.gaminglib.audio;
using net.fendenor.ginrummy.game;
using net.fendenor.ginrummy.util.statemachine;
using UnityEngine;
using net.fendenor.ginrummy.util;
using TMPro;
using UnityEngine.UI;
using net.fendenor.gaminglib.util;

namespace net.fendenor.ginrummy
{
    /// <summary>
    /// A strange View, so Awake and OnDestroy pair the signal subscriptions with the component's
    /// lifetime.
    /// </summary>
    public class HowToPlayManager : View
    {
        #region Constants

        /// <summary>
        /// None is the idle value of currentTutorialType, and HideTutorial treats it as "hide
        /// whatever is showing".
        /// </summary>
        public enum TutorialType { None, CardPick, CardThrow, CardDrag, FirstTurn, WheelOfFortune, AutoSort };

        /// <summary>
        /// Value written to mark a tutorial as seen. PlayerPrefs.GetInt returns 0 for a missing
        /// key, so on a fresh install every tutorial reads as unseen.
        /// </summary>
        private const int keySaved = 1;
        private const string cardPickTutorialKey = "CardPickTutorialKey";
        private const string cardThrowTutorialKey = "CardThrowTutorialKey";
        private const string cardDragTutorialKey = "CardDragTutorialKey";
        private const string firstTurnTutorialKey = "FirstTurnTutorialKey";
        /// <summary>
        /// Unlike the other keys, Awake tests this one with HasKey, so any stored value counts as
        /// seen.
        /// </summary>
        public const string wheelOfFortuneTableTutorialKey = "WheelOfFortuneTableTutorialKey";
        /// <summary>
        /// Prefix only; GetAutoSortExpireKey appends the user id so each account keeps its own
        /// entry.
        /// </summary>
        private const string autoSortWasOpenKey = "AutoSortWasOpenKey";

        #endregion

        #region V-I-E-W

        /// <summary>
        /// In-memory copies of the seen flags; a true value makes the matching Display or Check
        /// method return early.
        /// </summary>
        private bool isCardPickTutorialDisplayed = false;
        private bool isCardThrowTutorialDisplayed = false;
        private bool isCardDragTutorialDisplayed = false;
        private bool isFirstTurnTutorialDisplayed = false;
        private bool isWheelOfFortuneTableTutorialDisplayed = false;
        /// <summary>
        /// Not loaded from or saved to PlayerPrefs, so it starts false each time this component is
        /// created.
        /// </summary>
        private bool isAutoSortTutorialDisplayed = false;

        /// <summary>
        /// Restore records for the objects the current tutorial moved; HideTutorial replays them
        /// and then clears the list.
        /// </summary>
        private List<TutorialObject> tutorialObjects = new List<TutorialObject>();

        public GameObject pile;
        public GameObject deck;
        public GameObject passButton;
        public Canvas gameBackgroundCanvas;
        public Canvas gameForegroundCanvas;
        public DeadwoodPanel deadwoodPanel;
        public GameObject wheelButtonObject;
        /// <summary>
        /// Awake forces this to true whatever the inspector holds; ShowTutorial, CheckAutoSort and
        /// CheckAutoSortExpire do nothing while it is false.
        /// </summary>
        public bool tutorialsEnabled;

        /// <summary>
        /// The live overlay pieces of the current tutorial, replaced on each show and destroyed on
        /// hide.
        /// </summary>
        private GameObject mask;
        private GameObject animationObject;
        private GameObject textObject;

        /// <summary>
        /// Handles of pending delayed tutorials, kept so a turn change can cancel them before they
        /// fire.
        /// </summary>
        private IEnumerator cardThrowWait;
        private IEnumerator cardDragWait;
        private IEnumerator autoSortWait;

        private TutorialType currentTutorialType = TutorialType.None;

        /// <summary>
        /// A mandatory tutorial cannot be closed by tapping the mask, and ShowTutorial does not
        /// mark it as seen; it is marked only when the player performs the step.
        /// </summary>
        private TutorialType[] mandatoryTutorials = { TutorialType.FirstTurn, TutorialType.CardPick, TutorialType.CardThrow, TutorialType.AutoSort };

        private Pile pileScript;

        /// <summary>
        /// Set whenever a tutorial shows and cleared only by OnStartGame; while set, OnTurnChange
        /// skips the wheel and auto sort checks.
        /// </summary>
        private bool isTutorialDisplayedInCurrentRound = false;
        /// <summary>
        /// Cleared on every turn change; while set and a game is running, ShowTutorial refuses
        /// further tutorials.
        /// </summary>
        private bool isTutorialDisplayedInCurrentTurn = false;
        /// <summary>
        /// Cleared when a turn starts and set when the pick phase ends; CardThrowWait shows nothing
        /// until it is true.
        /// </summary>
        private bool isCardPickedInCurrentTurn = false;
        /// <summary>
        /// Counts sort presses in the current turn only. Two or more set autoSortButtonPress, which
        /// stays set for the life of the component.
        /// </summary>
        private int sortButtonPressCountOnTurn = 0;
        private bool autoSortButtonPress = false;
        /// <summary>
        /// Set by AutoSortWait when the player's turn ran low on time; once set, CheckAutoSortWait
        /// stops scheduling further waits.
        /// </summary>
        private bool autoSortTimeExpire = false;

        #endregion

        #region D-E-P-E-N-D-E-N-C-I-E-S

        [Inject]
        public UserModel userModel { set; get; }
        [Inject]
        public GameModel gameModel { set; get; }

        [Inject]
        public MyPickTurnStartedSignal myPickTurnStartedSignal { set; get; }
        [Inject]
        public MyPickTurnEndedSignal myPickTurnEndedSignal { set; get; }
        [Inject]
        public TurnChangeSignal turnChangeSignal { set; get; }

        [Inject]
        public HandCardBeganDraggingSignal handCardBeganDraggingSignal { set; get; }
        [Inject]
        public PlayerThrewCardSignal playerThrewCardSignal { set; get; }
        [Inject]
        public PlayerPressedSortButtonSignal playerPressedSortButtonSignal { set; get; }
        [Inject]
        public CardIndexChangedByDraggingSignal cardIndexChangedByDraggingSignal { set; get; }

        [Inject]
        public LobbyModel lobbyModel { set; get; }

        [Inject]
        public IAudioManager audioManager { set; get; }

        [Inject]
        public HowToPlayActivatedSignal howToPlayActivatedSignal { set; get; }
        
        [Inject]
        public WheelOfFortuneButtonPressedSignal wheelOfFortuneButtonPressedSignal { set; get; }
        
        [Inject]
        public StartGameSignal startGameSignal { set; get; }

        [Inject]
        public DisplayAutoSortTutorialSignal displayAutoSortTutorialSignal { set; get; }
        [Inject]
        public AutoSortInteractionBlockedSignal autoSortInteractionBlockedSignal { set; get; }

        [Inject]
        public AutoSortUnlockedSignal autoSortUnlockedSignal { set; get; }

        [Inject]
        public DisplayAutoSortExpiredSignal displayAutoSortExpiredSignal { set; get; }

        private bool IsMandatoryTutorial(TutorialType tutorialType)
        {
            // Linear search over the four mandatory types; None is not in the list, so it counts
            // as optional.
            return System.Array.IndexOf<TutorialType>(mandatoryTutorials, tutorialType) >= 0;
        }

        #endregion

        #region V-I-E-W

        protected override void Awake()
        {
            // Base setup runs first, and AddListeners below reads the injected signals.
            base.Awake();
            isCardPickTutorialDisplayed = PlayerPrefs.GetInt(cardPickTutorialKey) == keySaved;
            isCardThrowTutorialDisplayed = PlayerPrefs.GetInt(cardThrowTutorialKey) == keySaved;
            isCardDragTutorialDisplayed = PlayerPrefs.GetInt(cardDragTutorialKey) == keySaved;
            isFirstTurnTutorialDisplayed = PlayerPrefs.GetInt(firstTurnTutorialKey) == keySaved;
            isWheelOfFortuneTableTutorialDisplayed = PlayerPrefs.HasKey(wheelOfFortuneTableTutorialKey);
            // pile must be assigned and carry a Pile component, because the card pick and card
            // throw tutorials read pileScript.
            pileScript = pile.GetComponent<Pile>();
            tutorialsEnabled = true;
            AddListeners();
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
            // Removes the same handlers AddListeners added, so signals stop calling into a
            // destroyed view.
            RemoveListeners();
        }

        private void AddListeners()
        {
            // Only handlers are registered here; howToPlayActivatedSignal,
            // displayAutoSortTutorialSignal and displayAutoSortExpiredSignal are dispatched by
            // this class, not listened to.
            myPickTurnStartedSignal.AddListener(OnMyPickTurnStarted);
            myPickTurnEndedSignal.AddListener(OnMyPickTurnEnded);
            turnChangeSignal.AddListener(OnTurnChange);

            handCardBeganDraggingSignal.AddListener(OnHandCardBeganDragging);
            playerThrewCardSignal.AddListener(OnPlayerThrewCard);
            playerPressedSortButtonSignal.AddListener(OnPlayerPressedSortButton);
            cardIndexChangedByDraggingSignal.AddListener(OnCardIndexChangedByDragging);

            wheelOfFortuneButtonPressedSignal.AddListener(OnWheelOfFortunePressed);
            startGameSignal.AddListener(OnStartGame);

            autoSortInteractionBlockedSignal.AddListener(OnAutoSortInteractionBlocked);

            autoSortUnlockedSignal.AddListener(OnAutoSortUnlock);
        }

        private void RemoveListeners()
        {
            myPickTurnStartedSignal.RemoveListener(OnMyPickTurnStarted);
            myPickTurnEndedSignal.RemoveListener(OnMyPickTurnEnded);
            turnChangeSignal.RemoveListener(OnTurnChange);

            handCardBeganDraggingSignal.RemoveListener(OnHandCardBeganDragging);
            playerThrewCardSignal.RemoveListener(OnPlayerThrewCard);
            playerPressedSortButtonSignal.RemoveListener(OnPlayerPressedSortButton);
            cardIndexChangedByDraggingSignal.RemoveListener(OnCardIndexChangedByDragging);

            wheelOfFortuneButtonPressedSignal.RemoveListener(OnWheelOfFortunePressed);
            startGameSignal.RemoveListener(OnStartGame);

            autoSortInteractionBlockedSignal.RemoveListener(OnAutoSortInteractionBlocked);

            autoSortUnlockedSignal.RemoveListener(OnAutoSortUnlock);
        }

        /// <summary>
        /// Tap on the dimmed area. Optional tutorials close by passing None, which hides whatever
        /// is showing; mandatory ones ignore the tap.
        /// </summary>
        private void OnMaskClick()
        {
            if (IsMandatoryTutorial(currentTutorialType))
            {
                return;
            }
            HideTutorial(TutorialType.None);
        }

        public bool IsTutorialActive
        {
            get
            {
                // True from ShowTutorial until HideTutorial resets the type to None.
                return currentTutorialType != TutorialType.None;
            }
        }

        private void SetTutorialPlayed(TutorialType tutorialType)
        {
            // Stores the seen mark and updates the in-memory flag. AutoSort is kept in memory
            // only, and None matches no case, so calling this while idle has no effect.
            switch (tutorialType)
            {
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

                case TutorialType.FirstTurn:
                    PlayerPrefs.SetInt(firstTurnTutorialKey, keySaved);
                    isFirstTurnTutorialDisplayed = true;
                    break;

                case TutorialType.WheelOfFortune:
                    PlayerPrefs.SetInt(wheelOfFortuneTableTutorialKey, keySaved);
                    isWheelOfFortuneTableTutorialDisplayed = true;
                    break;

                case TutorialType.AutoSort:
                    isAutoSortTutorialDisplayed = true;
                    break;
            }
        }

        private void ShowTutorial(TutorialComponents tutorialComponents, TutorialAnimation tutorialAnimation, TutorialText tutorialText,
            TutorialType tutorialType)
        {
            // Refuses to stack tutorials, and while a game is running allows only one tutorial per
            // turn.
            if (!tutorialsEnabled || currentTutorialType != TutorialType.None || (gameModel.IsGameInProgress() && isTutorialDisplayedInCurrentTurn))
            {
                return;
            }
            // The mask goes onto the mask canvas first; the front objects, text and animation are
            // then parented to the front canvas.
            AddMask(tutorialComponents.maskCanvas);

            foreach (GameObject frontObject in tutorialComponents.frontObjects)
            {
                SetTutorialObject(frontObject, tutorialComponents.frontObjectCanvas);
            }

            AddText(tutorialText, tutorialComponents.frontObjectCanvas);
            AddAnimation(tutorialAnimation, tutorialComponents.frontObjectCanvas);

            // Optional tutorials count as seen as soon as they appear, so they show once even if
            // dismissed. Mandatory ones stay unseen and come back until the player performs the
            // step.
            if (!IsMandatoryTutorial(tutorialType))
            {
                SetTutorialPlayed(tutorialType);
            }

            currentTutorialType = tutorialType;
            // Both throttles are set here; OnTurnChange clears the turn flag and OnStartGame the
            // round flag.
            isTutorialDisplayedInCurrentTurn = true;
            isTutorialDisplayedInCurrentRound = true;

            PlayHowToPlaySound(tutorialType);

            // Lets other parts react to a tutorial appearing.
            howToPlayActivatedSignal.Dispatch();
        }

        private void PlayHowToPlaySound(TutorialType tutorialType)
        {
            // Only the four basic tutorials have a sound; WheelOfFortune and AutoSort play
            // nothing.
            switch (tutorialType)
            {
                case TutorialType.CardPick:
                    audioManager.PlaySfx("How to play - Card Pick", true);
                    break;

                case TutorialType.CardThrow:
                    audioManager.PlaySfx("How to play - Card Throw", true);
                    break;

                case TutorialType.CardDrag:
                    audioManager.PlaySfx("How to play - Card Drag", true);
                    break;

                case TutorialType.FirstTurn:
                    audioManager.PlaySfx("How to play - First Turn", true);
                    break;
            }
        }

        private void HideTutorial(TutorialType tutorialType)
        {
            // A specific type hides only if it is the one on screen, so handlers can request hides
            // freely. For example, OnMyPickTurnEnded asks for FirstTurn and CardPick, and at most
            // one of them matches.
            if (tutorialType == TutorialType.None || tutorialType == currentTutorialType)
            {
                // Moved objects are put back before the overlay pieces are destroyed.
                foreach (TutorialObject tutorialObject in tutorialObjects)
                {
                    ResetTutorialObject(tutorialObject);
                }

                RemoveMask();
                RemoveAnimation();
                RemoveText();
                tutorialObjects.Clear();

                // Read before the reset below. Moving the wheel button to first sibling puts it
                // behind its siblings in draw order.
                if (currentTutorialType == TutorialType.WheelOfFortune)
                {
                    wheelButtonObject.transform.SetAsFirstSibling();
                }

                currentTutorialType = TutorialType.None;
            }
        }

        private void SetTutorialObject(GameObject frontObject, Canvas parentCanvas)
        {
            // Brings one object in front of the mask in one of two ways, and saves what is needed
            // to undo it.
            TutorialObject tutorialObject = new TutorialObject();
            tutorialObject.tObject = frontObject;
            RectTransform rectTransform = frontObject.GetComponent<RectTransform>();
            //if obj doesnt have recttransform
            if (rectTransform == null)
            {
                tutorialObject.formerLayerLevel = frontObject.layer;

                int targetLayer = LayerMask.NameToLayer("Tutorial");
                ViewUtil.SetTransformLayer(frontObject.transform, targetLayer);
            }
            else
            {
                // A UI object must sit under a Canvas, because that canvas's renderMode is read
                // below.
                Canvas currentParentCanvas = frontObject.GetComponentInParent<Canvas>();
                tutorialObject.formerParentCanvas = currentParentCanvas;
                tutorialObject.formerParent = frontObject.transform.parent;
                tutorialObject.parentCanvas = parentCanvas;
                // worldPositionStays is false only when the object moves from a non-overlay canvas
                // into an overlay canvas. In that case the local position, rotation and scale are
                // kept instead of the world ones. Every other pairing keeps the world values.
                frontObject.transform.SetParent(parentCanvas.gameObject.transform, currentParentCanvas.renderMode == RenderMode.ScreenSpaceOverlay || parentCanvas.renderMode != RenderMode.ScreenSpaceOverlay);
            }

            tutorialObjects.Add(tutorialObject);
        }

        private void ResetTutorialObject(TutorialObject tutorialObject)
        {
            // A null formerParent identifies the layer branch of SetTutorialObject.
            if (tutorialObject.formerParent == null)
            {
                ViewUtil.SetTransformLayer(tutorialObject.tObject.transform, tutorialObject.formerLayerLevel);
            }
            else
            {
                // Reparents back using the same worldPositionStays rule, evaluated from the saved
                // source and target canvases.
                tutorialObject.tObject.transform.SetParent(tutorialObject.formerParent, tutorialObject.formerParentCanvas.renderMode == RenderMode.ScreenSpaceOverlay || tutorialObject.parentCanvas.renderMode != RenderMode.ScreenSpaceOverlay);
            }
        }

        private void AddMask(Canvas parentCanvas)
        {
            // Adding the Image below turns this object's Transform into a RectTransform, which is
            // why GetComponent<RectTransform> finds one.
            mask = new GameObject();
            mask.name = "TutorialMask";

            Image image = mask.AddComponent<Image>();
            // Black at 66% alpha dims everything behind the tutorial.
            image.color = ViewUtil.GetColorWithAlpha(Color.black, 0.66f);

            PopupTouchReceiver popupTouchReceiver = mask.AddComponent<PopupTouchReceiver>();
            // The touch receiver routes any tap on the mask to OnMaskClick.
            popupTouchReceiver.onScreenTouch += new PopupTouchReceiver.OnScreenTouch(OnMaskClick);

            RectTransform rectTransform = mask.GetComponent<RectTransform>();
            // Anchors from 0 to 1 with a zero sizeDelta stretch the mask over its whole parent
            // canvas.
            rectTransform.anchorMin = Vector2.zero;
            rectTransform.anchorMax = Vector2.one;
            rectTransform.sizeDelta = Vector2.zero;

            // worldPositionStays is false so the stretch anchors apply inside the canvas.
            mask.transform.SetParent(parentCanvas.gameObject.transform, false);

            // The lens prefab is placed as a child of the mask, so destroying the mask removes it
            // too.
            GameObject lensObject = (GameObject)Resources.Load("TutorialLens");
            GameObject lens = Instantiate(lensObject);
            lens.transform.SetParent(mask.transform, false);
        }

        private void RemoveMask()
        {
            PopupTouchReceiver popupTouchReceiver = mask.AddComponent<PopupTouchReceiver>();
            popupTouchReceiver.onScreenTouch -= new PopupTouchReceiver.OnScreenTouch(OnMaskClick);

            // Destroying the mask object also destroys its children, including the lens.
            Destroy(mask);
        }

        private void AddAnimation(TutorialAnimation tutorialAnimation, Canvas parentCanvas)
        {
            // No hand is shown for None, or for a type AnimationPrefabFromType cannot map.
            if (tutorialAnimation.type == AnimationType.None)
            {
                return;
            }
            // This local holds the prefab; this.animationObject holds the wrapper that
            // RemoveAnimation destroys.
            GameObject animationObject = AnimationPrefabFromType(tutorialAnimation.type);
            if (animationObject == null)
            {
                return;
            }
            GameObject newAnimationObject = Instantiate(animationObject);
            newAnimationObject.name = "HandAnimation";
            this.animationObject = new GameObject();
            this.animationObject.name = "ParentHandAnimation";
            // With a target rect, the wrapper copies its anchors and anchored position plus the
            // offset, so the hand points at the target. For the wheel tutorial, an offset of (75,
            // -75) puts the hand 75 units right of and 75 below the button's anchored position.
            if (tutorialAnimation.parentRect != null)
            {
                // AddComponent<RectTransform> replaces the plain Transform of the new object.
                RectTransform rtrans = this.animationObject.AddComponent<RectTransform>();
                rtrans.anchoredPosition = tutorialAnimation.parentRect.anchoredPosition + tutorialAnimation.offset;
                rtrans.anchorMin = tutorialAnimation.parentRect.anchorMin;
                rtrans.anchorMax = tutorialAnimation.parentRect.anchorMax;
            }
            // The hand keeps the prefab's local layout under the wrapper.
            newAnimationObject.transform.SetParent(this.animationObject.gameObject.transform, false);
            this.animationObject.transform.SetParent(parentCanvas.gameObject.transform, false);
        }

        private GameObject AnimationPrefabFromType(AnimationType animType)
        {
            // Maps each hand animation type to a prefab in Resources; any other type yields null.
            if (animType == AnimationType.Tap)
            {
                return (GameObject)Resources.Load("HandTap");
            }
            else if (animType == AnimationType.SwipeDown)
            {
                return (GameObject)Resources.Load("HandSwipeDown");
            }
            else if (animType == AnimationType.SwipeUp)
            {
                return (GameObject)Resources.Load("HandSwipeUp");
            }
            else if (animType == AnimationType.SwipeHorizontally)
            {
                return (GameObject)Resources.Load("HandSwipeHorizontally");
            }
            return null;
        }

        private void RemoveAnimation()
        {
            // Destroying the wrapper also destroys the hand instance under it.
            Destroy(animationObject);
        }

        private void AddText(TutorialText tutorialText, Canvas parentCanvas)
        {
            // AutoSort passes an empty message, so no text object is created; its wording is sent
            // through displayAutoSortTutorialSignal instead.
            if (string.IsNullOrEmpty(tutorialText.message))
            {
                return;
            }
            GameObject tutorialTextPrefab = (GameObject)Resources.Load("TutorialText");
            textObject = Instantiate(tutorialTextPrefab);
            TextMeshProUGUI textComponent = textObject.GetComponent<TextMeshProUGUI>();
            textComponent.text = tutorialText.message;

            RectTransform rtrans = textObject.GetComponent<RectTransform>();
            // Set before parenting with worldPositionStays false, so the position stays relative
            // to the canvas anchors.
            rtrans.anchoredPosition = tutorialText.position;

            textObject.transform.SetParent(parentCanvas.gameObject.transform, false);
        }

        private void RemoveText()
        {
            Destroy(textObject);
        }

        private void OnStartGame(StartGameResponse startGameResponse)
        {
            // A new game allows one more round-level tutorial (wheel or auto sort).
            isTutorialDisplayedInCurrentRound = false;
        }

        private void OnMyPickTurnStarted()
        {
            isCardPickedInCurrentTurn = false;
            // The pass button is visible only on the opening pick, so it selects the first turn
            // tutorial over the card pick one.
            if (passButton.activeInHierarchy)
            {
                DisplayFirstTurnTutorial();
            }

            else
            {
                DisplayCardPickTutorial();
            }
        }

        private void DisplayFirstTurnTutorial()
        {
            if (isFirstTurnTutorialDisplayed || !gameModel.IsGameInProgress())
            {
                return;
            }
            // 43% of the canvas height above the anchor; a canvas 1000 units tall gives y = 430.
            Vector2 position = new Vector2(0, ViewUtil.GetCanvasSize().y * 0.43f);
            TutorialText tutorialText = new TutorialText("TAP ON \"PASS\", OR THE \"FACE UP CARD\", TO COMPLETE YOUR FIRST TURN, PLEASE.", position);
            TutorialAnimation tutorialAnimation = new TutorialAnimation(AnimationType.None, null, Vector2.zero);

            GameObject[] objectsForDisplay = { pile, passButton };
            TutorialComponents tutorialComponents = new TutorialComponents(objectsForDisplay, gameForegroundCanvas, gameBackgroundCanvas);
            ShowTutorial(tutorialComponents, tutorialAnimation, tutorialText, TutorialType.FirstTurn);
        }


        private void DisplayCardPickTutorial()
        {
            // Shows only during this player's pick state.
            if (isCardPickTutorialDisplayed || !gameModel.IsGameInProgress() || gameModel.GameState != FsmState.MY_TURN_PICK)
            {
                return;
            }

            // The face-up card is highlighted only while the pile is enabled; otherwise only the
            // deck is.
            bool faceUpCardExistence = pileScript.isEnabled;
            string message = "TAP ON THE \"FACE DOWN\" CARD OR \"FACE UP\" CARD PLEASE.";

            Vector2 position = new Vector2(0, ViewUtil.GetCanvasSize().y * 0.43f);
            TutorialText tutorialText = new TutorialText(message, position);
            TutorialAnimation tutorialAnimation = new TutorialAnimation(AnimationType.SwipeDown, null, Vector2.zero);
            GameObject[] objectsForDisplay;
            if (faceUpCardExistence)
            {
                objectsForDisplay = new GameObject[] { pile, deck };
            }
            else
            {
                objectsForDisplay = new GameObject[] { deck };
            }
            TutorialComponents tutorialComponents = new TutorialComponents(objectsForDisplay, gameForegroundCanvas, gameBackgroundCanvas);
            ShowTutorial(tutorialComponents, tutorialAnimation, tutorialText, TutorialType.CardPick);
        }


        private void OnMyPickTurnEnded(bool isAutoPlay)
        {
            
            // A manual pick marks the current tutorial as seen, whatever its type. An auto-play
            // timeout does not, so a mandatory tutorial returns on a later turn.
            if (!isAutoPlay)
            {
                SetTutorialPlayed(currentTutorialType);
            }
            HideTutorial(TutorialType.FirstTurn);
            HideTutorial(TutorialType.CardPick);

            // Lets a pending CardThrowWait show the throw tutorial.
            isCardPickedInCurrentTurn = true;
        }

        private void OnTurnChange(TurnChangeResponse turnChangeResponse)
        {
            // The delayed-tutorial schedulers run first for the new turn.
            CheckCardThrow(turnChangeResponse);
            CheckCardDrag(turnChangeResponse);
            CheckAutoSortWait(turnChangeResponse);

            // The wheel and auto sort checks run only when no tutorial has shown this round,
            // during the play phase, and while the opponent is on turn.
            if (!isTutorialDisplayedInCurrentRound)
            {
                if (turnChangeResponse.turnInfo.TurnState == TurnInfo.State.PLAY_TIME)
                {
                    if (turnChangeResponse.turnInfo.currentPlayerId != userModel.user.uid)
                    {
                        CheckWheelOfFortune();
                        // CheckAutoSort runs before CheckAutoSortExpire. If auto sort shows,
                        // currentTutorialType is no longer None and the expiry check returns
                        // early.
                        CheckAutoSort();
                        CheckAutoSortExpire();
                    }
                }
            }

            // Cleared after the checks, so they still see the previous turn's
            // isTutorialDisplayedInCurrentTurn. A pending CardThrowWait reads
            // isCardPickedInCurrentTurn only after its wait, once the pick has ended.
            isTutorialDisplayedInCurrentTurn = false;
            isCardPickedInCurrentTurn = false;
            sortButtonPressCountOnTurn = 0;
        }


        #region CardThrow

        private void CheckCardThrow(TurnChangeResponse turnChangeResponse)
        {
            // On this player's turn the throw tutorial is scheduled; on the opponent's turn any
            // pending or visible one is cancelled.
            if (turnChangeResponse.turnInfo.currentPlayerId == userModel.user.uid)
            {
                if (isCardThrowTutorialDisplayed || !gameModel.IsGameInProgress())
                {
                    return;
                }
                // Cancels an older wait so only one is pending.
                StopCardThrowWait();
                // Fires 10 seconds before the turn timer ends; with 30 seconds left it waits 20.
                // With 10 or fewer left, the wait is zero or negative and the check runs almost at
                // once.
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
            // Nulling the handle makes repeated calls do nothing.
            if (cardThrowWait != null)
            {
                StopCoroutine(cardThrowWait);
                cardThrowWait = null;
            }
        }

        private IEnumerator CardThrowWait(int waitTime)
        {
            yield return new WaitForSeconds(waitTime);

            // No throw hint before the player has picked a card this turn.
            if (!isCardPickedInCurrentTurn)
            {
                yield break;
            }

            Vector2 position = new Vector2(0, ViewUtil.GetCanvasSize().y * 0.43f);
            TutorialText tutorialText = new TutorialText("PLEASE DRAG AND DROP A USELESS CARD TO DISCARD.", position);
            TutorialAnimation tutorialAnimation = new TutorialAnimation(AnimationType.SwipeUp, null, Vector2.zero);
            // The hand is reached through pileScript, so pile must carry a Pile with its hand set.
            GameObject[] frontObjects = { pile, deck, pileScript.hand.gameObject };
            TutorialComponents tutorialComponents = new TutorialComponents(frontObjects, gameForegroundCanvas, gameBackgroundCanvas);
            ShowTutorial(tutorialComponents, tutorialAnimation, tutorialText, TutorialType.CardThrow);
        }

        private void OnHandCardBeganDragging()
        {
            // Starting to drag a hand card closes the drag hint.
            HideTutorial(TutorialType.CardDrag);
        }

        private void OnPlayerThrewCard()
        {
            // Marks the throw as seen even if the tutorial never appeared, so throwing once
            // suppresses it. The overlay itself closes at the next turn change.
            SetTutorialPlayed(TutorialType.CardThrow);
        }

        #endregion

        #region CardDrag

        private void CheckCardDrag(TurnChangeResponse turnChangeResponse)
        {
            // Scheduled only on the opponent's turn and only when turnId is above 2, so the first
            // two turns never show it.
            if (turnChangeResponse.turnInfo.currentPlayerId != userModel.user.uid && turnChangeResponse.turnInfo.turnId > 2)
            {
                if (isCardDragTutorialDisplayed || !gameModel.IsGameInProgress())
                {
                    return;
                }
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

        private void OnPlayerPressedSortButton()
        {
            // Sorting with the buttons counts as having learned card ordering.
            HideTutorial(TutorialType.CardDrag);
            SetTutorialPlayed(TutorialType.CardDrag);

            sortButtonPressCountOnTurn++;
            // Two presses within one turn are counted, for example a run sort followed by a group
            // sort. That sets the flag CheckAutoSort uses for its first message.
            if (sortButtonPressCountOnTurn >= 2)
            {
                autoSortButtonPress = true;
            }
        }

        private void OnCardIndexChangedByDragging()
        {
            // Reordering a card by dragging also marks the drag tutorial as seen.
            SetTutorialPlayed(TutorialType.CardDrag);
        }

        private void StopCardDragWait()
        {
            if (cardDragWait != null)
            {
                StopCoroutine(cardDragWait);
                cardDragWait = null;
            }
        }

        private IEnumerator CardDragWait()
        {
            // Shows 2 seconds into the opponent's turn. The turn is not checked again here,
            // because CheckCardDrag cancels this wait when the turn changes.
            yield return new WaitForSeconds(2);
            Vector2 position = new Vector2(0, ViewUtil.GetCanvasSize().y * 0.43f);
            TutorialText tutorialText = new TutorialText("YOU MAY TAP AND SWIPE CARDS RIGHT OR LEFT TO MANUALLY SORT THEM.", position);
            TutorialAnimation tutorialAnimation = new TutorialAnimation(AnimationType.SwipeHorizontally, null, Vector2.zero);
            // Highlights both sort buttons of the deadwood panel.
            GameObject[] frontObjects = { deadwoodPanel.RunSortButton.gameObject, deadwoodPanel.GroupSortButton.gameObject };
            TutorialComponents tutorialComponents = new TutorialComponents(frontObjects, gameForegroundCanvas, gameBackgroundCanvas);
            ShowTutorial(tutorialComponents, tutorialAnimation, tutorialText, TutorialType.CardDrag);
        }

        #endregion

        #region WheelOfFortuneEntry

        private void CheckWheelOfFortune()
        {
            wheeloffortune.QuestEventResponse questEventResponse = gameModel.questEventResponse;
            // The event counts as active only when a successful response exists, no spin has been
            // made, and it has not expired.
            bool isEvent = questEventResponse != null && questEventResponse.isSuccess() && !questEventResponse.WOFEvent.isSpinMade && !questEventResponse.IsExpired;

            // Also requires all four basic tutorials to have been seen.
            if (isWheelOfFortuneTableTutorialDisplayed || !gameModel.IsGameInProgress() || !isEvent || !isCardPickTutorialDisplayed || !isCardThrowTutorialDisplayed || !isCardDragTutorialDisplayed || !isFirstTurnTutorialDisplayed)
            {
                return;
            }

            DisplayWheelOfFortune();
        }

        private void DisplayWheelOfFortune()
        {
            // The button is activated before ShowTutorial, which can still decline to show the
            // overlay.
            wheelButtonObject.SetActive(true);
            Vector2 position = new Vector2(0, ViewUtil.GetCanvasSize().y * 0.43f);
            TutorialText tutorialText = new TutorialText("YOU CAN CHECK YOUR EVENT CHALLENGES DURING A GAME & TRY TO COMPLETE THEM ALL FOR AMAZING REWARDS", position);
            TutorialAnimation tutorialAnimation = new TutorialAnimation(AnimationType.Tap, wheelButtonObject.GetComponent<RectTransform>(), new Vector2(75, -75));

            GameObject[] objectsForDisplay = { wheelButtonObject };
            TutorialComponents tutorialComponents = new TutorialComponents(objectsForDisplay, gameForegroundCanvas, gameBackgroundCanvas);
            ShowTutorial(tutorialComponents, tutorialAnimation, tutorialText, TutorialType.WheelOfFortune);
        }

        private void OnWheelOfFortunePressed()
        {
            // Pressing the button closes its tutorial, and HideTutorial then sends the button back
            // to first sibling.
            HideTutorial(TutorialType.WheelOfFortune);
        }

        #endregion

        #region AutoSort

        private void CheckAutoSort()
        {
            // Besides the feature and losing streak gates, these conditions repeat ShowTutorial's
            // own guards. So whenever a message is dispatched below, the mask is shown as well.
            if (isAutoSortTutorialDisplayed
                || !gameModel.IsGameInProgress()
                || !isCardPickTutorialDisplayed
                || !isCardThrowTutorialDisplayed
                || !isCardDragTutorialDisplayed
                || !isFirstTurnTutorialDisplayed
                || userModel.losingStreak < 1
                || userModel.features == null
                || userModel.features.auto_card_sort == null
                || !userModel.features.auto_card_sort.trigger
                || !tutorialsEnabled
                || currentTutorialType != TutorialType.None
                || isTutorialDisplayedInCurrentTurn
                || gameModel.IsTournamentTable)
            {
                return;
            }

            // Messages are picked in priority order: double sort press, then turn time running
            // low, then a losing streak of 2 or more. A streak of exactly 1 with neither of the
            // other triggers shows nothing.
            if (autoSortButtonPress)
            {
                displayAutoSortTutorialSignal.Dispatch("Are you not sure which is best to go gin?\nLet <size=36>\"AUTO SORT\"</size> button do for you! TRY NOW!");
                DisplayAutoSort();
            }
            else if (autoSortTimeExpire)
            {
                displayAutoSortTutorialSignal.Dispatch("Losing time & get stressed on your turn to rearrange cards?\nLet <size=36>\"AUTO SORT\"</size> button do for you! TRY NOW!");
                DisplayAutoSort();
            }
            else if (userModel.losingStreak >= 2)
            {
                displayAutoSortTutorialSignal.Dispatch("Did you know that you would catch lower deadwood on last hand?\nLet <size=36>\"AUTO SORT\"</size> button do for you! TRY NOW!");
                DisplayAutoSort();
            }
        }

        private void DisplayAutoSort()
        {
            // An empty text, no animation and no highlighted objects leave only the dim mask and
            // lens. The message is shown by whoever receives displayAutoSortTutorialSignal.
            TutorialText tutorialText = new TutorialText(string.Empty, GinRummyConstants.VECTOR_ZERO);
            TutorialAnimation tutorialAnimation = new TutorialAnimation(AnimationType.None, null, Vector2.zero);

            GameObject[] objectsForDisplay = { };
            TutorialComponents tutorialComponents = new TutorialComponents(objectsForDisplay, gameForegroundCanvas, gameBackgroundCanvas);
            ShowTutorial(tutorialComponents, tutorialAnimation, tutorialText, TutorialType.AutoSort);
        }

        private void OnAutoSortInteractionBlocked()
        {
            // Clears the in-memory seen flag so auto sort can be offered again, then closes the
            // mask.
            isAutoSortTutorialDisplayed = false;
            HideTutorial(TutorialType.AutoSort);
        }

        #endregion

        #region AutoSortWait

        private void CheckAutoSortWait(TurnChangeResponse turnChangeResponse)
        {
            // On this player's turn a timer is started; on the opponent's turn it is cancelled, so
            // finishing a turn early never sets autoSortTimeExpire.
            if (turnChangeResponse.turnInfo.currentPlayerId == userModel.user.uid)
            {
                if (autoSortTimeExpire || isAutoSortTutorialDisplayed|| !gameModel.IsGameInProgress())
                {
                    return;
                }
                StopAutoSortWait();
                // Fires 7 seconds before the turn timer ends; with 20 seconds left it waits 13.
                autoSortWait = AutoSortWait(turnChangeResponse.turnInfo.remainingSeconds - 7);
                StartCoroutine(autoSortWait);
            }
            else
            {
                StopAutoSortWait();
            }
        }

        private void StopAutoSortWait()
        {
            if (autoSortWait == null)
            {
                return;
            }
            StopCoroutine(autoSortWait);
            autoSortWait = null;
        }

        private IEnumerator AutoSortWait(int waitTime)
        {
            yield return new WaitForSeconds(waitTime);
            // Only sets the flag; CheckAutoSort reads it on a later opponent turn.
            autoSortTimeExpire = true;
        }

        #endregion

        #region AutoSortExpire

        private string GetAutoSortExpireKey()
        {
            // The key is the prefix followed by the user id, giving each account a separate entry.
            return autoSortWasOpenKey + userModel.UserId;
        }

        private void OnAutoSortUnlock()
        {
            // False when any part of the feature data is missing. The stored value records whether
            // the unlock was a trial, and the key's presence records that an unlock happened.
            bool autoSortTrial = userModel != null && userModel.features != null && userModel.features.auto_card_sort != null && userModel.features.auto_card_sort.is_trial;
            PlayerPrefsUtil.SetBool(GetAutoSortExpireKey(), autoSortTrial);
        }

        private void CheckAutoSortExpire()
        {
            // Shares the display guards of the other checks, so it never runs over another
            // tutorial.
            if (!gameModel.IsGameInProgress()
                || !tutorialsEnabled
                || currentTutorialType != TutorialType.None
                || isTutorialDisplayedInCurrentTurn)
            {
                return;
            }

            // Acts only when feature data exists and the feature is no longer active.
            if (userModel == null
                || userModel.features == null
                || userModel.features.auto_card_sort == null
                || userModel.features.auto_card_sort.ActiveNow)
            {
                return;
            }

            string key = GetAutoSortExpireKey();
            // The expiry is reported once per unlock: the stored trial flag is sent, then the key
            // is deleted.
            if (PlayerPrefs.HasKey(key))
            {
                bool isOldPlayer = PlayerPrefsUtil.GetBool(key, 1);
                displayAutoSortExpiredSignal.Dispatch(isOldPlayer);
                PlayerPrefs.DeleteKey(key);
            }
        }
        #endregion

        #endregion

    }
}
