/*
 * Drives one playing card in the gin rummy table scene. It keeps the card's rank, suit and
 * highlight in a CardModel, handles pointer input to drag a card within the hand or throw it onto
 * the pile, and plays DOTween and coroutine animations for sorting, dealing, bouncing and
 * knocking. Static references to the pile, deck, hand and game screen are shared by every card and
 * must be set through StaticInitialize before any card gets input or animates. A press caches the
 * parent's ICardListener and marks the card as the GameModel's selected card with HandState
 * MOVING. Drags reposition the card, and release either throws it or ends the drag through the
 * listener. Each tween or coroutine is held in a field, so a new request of the same kind cancels
 * the running one.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using DG.Tweening;
using net.fendenor.gaminglib.bezier;
using net.fendenor.gaminglib.card;
using net.fendenor.gaminglib.util;
using net.fendenor.ginrummy.util;
using net.fendenor.ginrummy.util.statemachine;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace net.fendenor.ginrummy.game
{
    public class Card : MonoBehaviour, IPointerDownHandler, IPointerUpHandler, IDragHandler
    {
        /// <summary>
        /// Fixed tints for the card face and for the knock tint animation. SetHighlight picks one
        /// per highlight type, and Darken applies darkGray directly.
        /// </summary>
        private static class CardColor
        {
            public static readonly Color gray = new Color32(230, 230, 230, 255);
            public static readonly Color darkGray = new Color32(180, 180, 180, 255);
            public static readonly Color red = new Color32(200, 8, 19, 255);
            public static readonly Color darkRed = new Color32(156, 6, 16, 255);
            public static readonly Color blue = new Color32(166, 255, 255, 255);
            public static readonly Color yellow = new Color32(255, 255, 166, 255);
            public static readonly Color green = new Color32(166, 255, 188, 255);
        }

        private const string CARD_ATLAS = "Sprites/Cards/CardsAtlas";

        public const int MAX_DEADWOOD_VALUE = 10;

        /// <summary>
        /// DRAG_SCALE is the scale a card has while dragged far from the table.
        /// TransformAccordingToTable shrinks it toward 1 as the pointer nears the pile or deck.
        /// </summary>
        public const float DEFAULT_SCALE = 1.25f,
            DRAG_SCALE = 1.75f,
            SIDE_SCALE = 1.5f,
            THICKNESS = 0.02f;

        /// <summary>
        /// PILE_DISTANCE_THRESHOLD is used in two ways. GetTableProximity multiplies it by
        /// Screen.dpi to get a pixel radius, and TransformAccordingToTable uses it as a proximity
        /// cutoff for moving the shadow. MIN_TIME_BETWEEN_PICK_AND_THROW is in seconds.
        /// </summary>
        private const float PILE_DISTANCE_THRESHOLD = 0.5f,
            PILE_ANGLE_DEVIATION = 5f,
            KNOCK_DURATION = 1.8f,
            BOUNCE_DURATION = 0.2f,
            BOUNCE_HEIGHT = 0.6f,
            MIN_TIME_BETWEEN_PICK_AND_THROW = 1;

        /// <summary>
        /// These static fields are shared by all cards. offsetDictionary is loaded lazily on first
        /// use, and the other references are assigned in StaticInitialize.
        /// </summary>
        private static Dictionary<string, SpriteInfo> offsetDictionary;
        private static Pile pile;
        private static Hand hand;
        private static Deck deck;
        private static GameScreenView gameScreen;

        /// <summary>
        /// Knock flight paths for the player and the opponent. Only their first and last control
        /// points (0 and 3) are rewritten for each knock.
        /// </summary>
        private static BezierSpline pKnockPath;
        private static BezierSpline oKnockPath;

        private IPeakCard ginCard;

        public GameObject ringGameObject, shadowGameObject;
        public Mesh cardMesh;
        /// <summary>
        /// Holds the rank, suit, raw index and highlight. The matching properties below read and
        /// write through it.
        /// </summary>
        public CardModel model = new CardModel();
        public ParticleSystem knockTrail, flameTrail;
        public AnimationCurve motionInterpolation, knockCurve, colorCurve, bounce, knockCameraInterpolation;

        private Transform parent;
        /// <summary>
        /// These hold the running coroutine or tween of each kind. Sort, DealToSelf, Move, Rotate
        /// and Scale first stop the stored one, so repeated calls never run two animations of the
        /// same kind at once.
        /// </summary>
        private IEnumerator sort, dealToSelf;
        private Tween scaleTween, moveTween, rotateTween, shadowTween;
        public ICardListener listener;
        /// <summary>
        /// This is a random tilt within ±PILE_ANGLE_DEVIATION degrees, picked once in Initialize.
        /// It is added to the pile's rotation so cards on the pile look scattered.
        /// </summary>
        public float angleDeviation;
        private readonly StringBuilder builder = new StringBuilder();

        private bool dragEnabled = true;
        /// <summary>
        /// Per-card gate combined with the static Clickable in isClickable. Move clears it while a
        /// timed move runs, and a successful throw clears it for good.
        /// </summary>
        public bool InstanceClickable = true;
        
        /// <summary>
        /// mouseDownTime is the Time.time of the accepted press, which CanThrowCard uses to measure
        /// hold duration. mouseDownExecuted is true only between an accepted press and its release,
        /// and it blocks a second press and stray drags.
        /// </summary>
        private float mouseDownTime;
        private bool mouseDownExecuted;

        public Card()
        {
        }

        /// <summary>
        /// Global input gate for every card. It is set to true in StaticInitialize.
        /// </summary>
        public static bool Clickable { get; set; }

        public static Vector3 DefaultScale
        {
            get { return new Vector3(DEFAULT_SCALE, DEFAULT_SCALE, DEFAULT_SCALE); }
        }

        public GameModel gameModel { get; set; }
        public ICoroutineRunner coroutineRunner { get; set; }
        public IUserInput userInput { get; set; }
        public IPopupManager popupManager { get; set; }

        public IPeakCard PeakCard
        {
            get { return ginCard; }
            set { ginCard = value; }
        }

        public int RawIndex
        {
            get { return model.RawIndex; }
        }

        public RankType Rank
        {
            get { return model.Rank; }
            set { model.Rank = value; }
        }

        public SuitType Suit
        {
            get { return model.Suit; }
        }

        /// <summary>
        /// Deadwood points of the card: the rank's integer value capped at MAX_DEADWOOD_VALUE. For
        /// example, a rank casting to 13 counts 10, and one casting to 7 counts 7.
        /// </summary>
        public int Value
        {
            get { return Math.Min(MAX_DEADWOOD_VALUE, (int) Rank); }
        }

        public CardModel.HighlightType Highlight
        {
            get { return model.Highlight; }
            // Setting a highlight immediately refreshes the face tint and the ring through
            // SetHighlight.
            set
            {
                model.Highlight = value;
                SetHighlight();
            }
        }

        /// <summary>
        /// Reads or writes the enabled flag of the BoxCollider on every access. A BoxCollider must
        /// be on the same GameObject.
        /// </summary>
        public bool Touchable
        {
            get { return GetComponent<BoxCollider>().enabled; }
            set { GetComponent<BoxCollider>().enabled = value; }
        }

        /// <summary>
        /// Must run before any card handles input, knocks or logs. It caches the table objects and
        /// knock paths from the game screen and re-enables global clicking.
        /// </summary>
        public static void StaticInitialize(GameScreenView gameScreenView)
        {
            Clickable = true;
            gameScreen = gameScreenView;
            pile = gameScreen.pile;
            deck = gameScreen.deck;
            hand = gameScreen.hand;

            pKnockPath = gameScreen.playerKnockPath;
            oKnockPath = gameScreen.opponentKnockPath;
        }

        /// <summary>
        /// The order matters here. The model is initialized from rawIndex before
        /// PeakCard.Initialize reads its suit and rank, and the highlight is applied last so the
        /// face tint matches the model.
        /// </summary>
        public void Initialize(int rawIndex)
        {
            ginCard = GetComponent<PeakCard>();
            model.Initialize(rawIndex);

            angleDeviation = UnityEngine.Random.Range(-PILE_ANGLE_DEVIATION, PILE_ANGLE_DEVIATION);
            ginCard.Initialize(model.Suit, model.Rank);

            SetHighlight();
        }

        /// <summary>
        /// OnPointerDown overwrites this with the parent's ICardListener on each accepted press.
        /// </summary>
        public void ChangeListenerTo(ICardListener listener)
        {
            this.listener = listener;
        }

        /// <summary>
        /// Reshapes a dragged card as the pointer nears the pile or deck. With proximity p below 1,
        /// each value blends from the hand pose toward the pile pose by 1 − p. For example, at p =
        /// 0.5 the scale is halfway between 1.75 and 1, giving 1.375. The card is pushed back in z
        /// by up to hand.z − pile.z + 1, and its x and y are corrected with the camera angles so it
        /// stays visually under the pointer.
        /// </summary>
        public void TransformAccordingToTable()
        {
            float proximity = GetTableProximity();

            if (proximity < 1)
            {
                float realZOffset = Mathf.Lerp(0f, hand.transform.position.z - pile.transform.position.z + 1, (1 - proximity));

                float currentScale = Mathf.Lerp(DRAG_SCALE, 1f, (1 - proximity));
                float currentX = Mathf.LerpAngle(hand.transform.eulerAngles.x, pile.transform.eulerAngles.x, (1 - proximity));
                float currentY = Mathf.LerpAngle(-1f, pile.transform.eulerAngles.y, proximity);
                float currentZ = Mathf.LerpAngle(transform.localEulerAngles.z, pile.transform.eulerAngles.z + this.angleDeviation,
                    (1 - proximity));
                // The new z is used for both position and shadow. x and y below are shifted by the
                // tangent of the drag direction and the camera pitch so the deeper card does not
                // appear to jump.
                float currentZ2 = this.transform.position.z - realZOffset;

                var directionOfDrag = transform.position - GinCamera.MainCamera.transform.position;
                float currentVerticalAngle = Mathf.PI * 0.5f - Mathf.Atan2(directionOfDrag.z, directionOfDrag.x);

                float currentX2 = this.transform.position.x - Mathf.Tan(currentVerticalAngle) * realZOffset;
                float cameraAngle = GinCamera.MainCamera.transform.eulerAngles.x * Mathf.Deg2Rad;
                float currentY2 = this.transform.position.y + (Mathf.Tan(cameraAngle) * realZOffset);

                transform.eulerAngles = new Vector3(currentX, currentY, currentZ);
                transform.localScale = new Vector3(currentScale, currentScale, 1);
                transform.position = new Vector3(currentX2, currentY2, currentZ2);

                // Once the pointer is within half the threshold (p < 0.5), the shadow is dropped
                // onto a fixed table height under the card. Otherwise it goes back to the hand's
                // shadow offset.
                shadowGameObject.transform.position = proximity < PILE_DISTANCE_THRESHOLD
                    ? new Vector3(currentX2, 5.3f, currentZ2)
                    : hand.SHADOW_OFFSET;
            }
            else
            {
                // When at or beyond the threshold, the card takes the hand's tilt with a local y
                // of −1 and keeps its current z angle.
                transform.eulerAngles = new Vector3(hand.transform.eulerAngles.x,
                    hand.transform.rotation.y - 1, transform.eulerAngles.z);
                var eulerAngles = transform.localEulerAngles;
                eulerAngles.y = -1;
                transform.localEulerAngles = eulerAngles;
                shadowGameObject.transform.position = hand.SHADOW_OFFSET;
            }
        }

        /// <summary>
        /// Cancels a running shadow tween and snaps the shadow to the card's local origin. It then
        /// tweens it to the requested local offset over 0.1 seconds.
        /// </summary>
        public void SetShadowOffset(Vector3 offset)
        {
            if (shadowTween != null && DOTween.IsTweening(shadowTween))
            {
                DOTween.Kill(shadowTween);
                shadowTween = null;
            }

            shadowGameObject.transform.localPosition = new Vector3(0, 0, 0);

            shadowGameObject.transform.DOLocalMove(offset, .1f).OnComplete(() => { shadowTween = null; });
        }

        /// <summary>
        /// Stops every coroutine on this component, including sort, deal and knock animations. It
        /// also kills the four stored tweens and clears their fields.
        /// </summary>
        public void StopAllAnimations()
        {
            StopAllCoroutines();

            if (moveTween != null)
            {
                moveTween.Kill();
                moveTween = null;
            }

            if (rotateTween != null)
            {
                rotateTween.Kill();
                rotateTween = null;
            }

            if (shadowTween != null)
            {
                shadowTween.Kill();
                shadowTween = null;
            }

            if (scaleTween != null)
            {
                scaleTween.Kill();
                scaleTween = null;
            }
        }

        /// <summary>
        /// Returns the pointer's screen distance to the nearer of the pile and deck, divided by
        /// half an inch in pixels. For example, at 320 dpi the threshold is 160 px, so a pointer 80
        /// px from the pile gives 0.5. Values below 1 mean the pointer is over the table drop zone.
        /// </summary>
        public float GetTableProximity(bool shouldLog = false)
        {
            Vector3 pilePosition = GinCamera.MainCamera.WorldToScreenPoint(pile.transform.position);
            Vector3 deckPosition = GinCamera.MainCamera.WorldToScreenPoint(deck.transform.position);

            Vector3 mousePosition = userInput.mousePosition();
            float distance2Pile = Vector2.Distance(new Vector2(pilePosition.x, pilePosition.y),
                new Vector2(mousePosition.x, mousePosition.y));
            float distance2Deck = Vector2.Distance(new Vector2(deckPosition.x, deckPosition.y),
                new Vector2(mousePosition.x, mousePosition.y));
            float distance = distance2Deck < distance2Pile ? distance2Deck : distance2Pile;

            float realThreshold = PILE_DISTANCE_THRESHOLD * Screen.dpi;

            // Extra diagnostics are written only when the caller asks for them and click logging
            // is turned on in the GameModel.
            if (shouldLog && gameModel.shouldLogClicks)
            {
                builder.Length = 0;
                builder.Append("Table Proximity Values: [[ ")
                    .Append("handPos: ").Append(GinCamera.MainCamera.WorldToScreenPoint(hand.transform.position)).Append(" || ")
                    .Append("pilePos: ").Append(pilePosition).Append(" || ")
                    .Append("deckPos: ").Append(deckPosition).Append(" || ")
                    .Append("mousePosition: ").Append(mousePosition).Append(" || ")
                    .Append("distance2Pile: ").Append(distance2Pile).Append(" || ")
                    .Append("distance2deck: ").Append(distance2Deck).Append(" || ")
                    .Append("distance: ").Append(distance).Append(" || ")
                    .Append("realThreshold: ").Append(realThreshold).Append(" || ")
                    .Append("proximity: ").Append(distance / realThreshold).Append(" ]]");

                LogClick(builder.ToString());
            }

            return distance / realThreshold;
        }

        public void Darken()
        {
            ginCard.Tint = CardColor.darkGray;
        }

        public override string ToString()
        {
            return model.ToString();
        }

        public bool DragEnabled
        {
            get { return dragEnabled; }
            set { dragEnabled = value; }
        }

        /// <summary>
        /// Starts a drag only if the card is clickable, no press is already active on it, and no
        /// other card is mid-drag. A press that finds another card moving ends that drag instead of
        /// starting a new one.
        /// </summary>
        public void OnPointerDown(PointerEventData eventData)
        {
            if (gameModel == null)
            {
                LogClick("GameModel is empty.");
                return;
            }

            LogClick("D-" + RawIndex + "-" + gameModel.HandState);

            // A second press before release is ignored, so BeginDrag runs once per drag.
            if (mouseDownExecuted)
            {
                LogClick("PointerDown: mouseDownExecuted is true.");
                return;
            }

            var clickable = isClickable();
            if (!clickable)
            {
                mouseDownExecuted = false;
                return;
            }

            // The listener is looked up on the current parent each time. Whichever container holds
            // the card (hand, pile or deck) receives BeginDrag, Drag and EndDrag, and the
            // ShouldBlock checks compare against this cached parent.
            parent = transform.parent;
            listener = (ICardListener) parent.GetComponent(typeof(ICardListener));

            // This recovers from a stuck MOVING state. The previous selected card is released
            // through its own OnPointerUp, the hand is reset to STABLE, and this press is consumed
            // without starting a drag.
            if (IsHandStateMoving())
            {
                var selectedCard = gameModel.selectedCard;
                if (selectedCard != null)
                {
                    LogClick("SelectedCard is not null, calling OnPointerUp manually.");
                    gameModel.selectedCard.OnPointerUp(null);
                }

                gameModel.selectedCard = null;
                gameModel.HandState = HandState.STABLE;
                mouseDownExecuted = false;
                return;
            }

            mouseDownTime = Time.time;
            mouseDownExecuted = true;
            gameModel.selectedCard = this;
            DragEnabled = true;
            gameModel.HandState = HandState.MOVING;

            // Kills any layout move still in flight so it does not fight the pointer during the
            // drag.
            if (moveTween != null && DOTween.IsTweening(moveTween))
            {
                DOTween.Kill(moveTween);
                moveTween = null;
            }

            if (DragEnabled && listener != null)
            {
                LogClick("Hand drag is beginning.");
                listener.BeginDrag(this);
            }
        }

        private bool IsHandStateMoving()
        {
            return gameModel.HandState == HandState.MOVING;
        }

        /// <summary>
        /// Unity calls this on pause and resume. If the app pauses while this card is held, the
        /// drag is ended so the hand does not stay in MOVING.
        /// </summary>
        private void OnApplicationPause(bool paused)
        {
            if (paused)
            {
                if (gameModel != null && gameModel.selectedCard == this)
                {
                    OnPointerUp(null);
                }
            }
        }

        /// <summary>
        /// Requires an accepted press (mouseDownExecuted). It places the card at the pointer, then
        /// calls the listener's Drag every time the move is allowed.
        /// </summary>
        public void OnDrag(PointerEventData eventData)
        {
            if (!isClickable() || !DragEnabled || !mouseDownExecuted)
            {
                var log = string.Format("OnDrag cancelled->isClickable: {0}, DragEnabled: {1}, mouseDownExecuted: {2}",
                    isClickable(), DragEnabled, mouseDownExecuted);
                LogClick(log);
                return;
            }

            Vector3 handPosition = GinCamera.MainCamera.WorldToScreenPoint(hand.transform.position),
                mousePosition = userInput.mousePosition();

            // During the throw turn, an unblocked card may follow the pointer vertically, but
            // never below half the hand's screen height. For example, with the hand at screen y
            // 200 the card stops at y 100. It then gets the table-proximity reshaping.
            if (gameModel.GameState == FsmState.MY_TURN_THROW && !ShouldBlockCard())
            {
                transform.position = GinCamera.MainCamera.ScreenToWorldPoint(
                    new Vector3(mousePosition.x,
                        Mathf.Max(mousePosition.y,
                            handPosition.y * 0.5f),
                        handPosition.z));

                // Offsets the card one unit along the hand's local up axis so the dragged card
                // sits above its resting row.
                transform.position = hand.transform.TransformPoint(
                    hand.transform.InverseTransformPoint(transform.position) + Vector3.up);

                TransformAccordingToTable();
            }
            else
            {
                LogClick("Repositioning card back to the hand");
                // Outside the throw turn, or for a blocked card, the height is pinned to 0.75 of
                // the hand's screen y, so the card only slides sideways within the hand.
                transform.position = GinCamera.MainCamera.ScreenToWorldPoint(
                    new Vector3(mousePosition.x, handPosition.y * 0.75f, handPosition.z));

                transform.position = hand.transform.TransformPoint(
                    hand.transform.InverseTransformPoint(transform.position) + Vector3.up);
            }

            listener.Drag(this);
        }

        private bool ShouldBlockCard()
        {
            return ShouldBlockThrowBecauseOfGin() || ShouldBlockUnthrowableCard();
        }

        /// <summary>
        /// Both checks rely on the parent cached at the last accepted press. They block only while
        /// that parent is the hand.
        /// </summary>
        private bool ShouldBlockThrowBecauseOfGin()
        {
            return gameModel.cardForGin == this && parent.gameObject.Equals(hand.gameObject);
        }

        private bool ShouldBlockUnthrowableCard()
        {
            return this == gameModel.unthrowable &&
                   gameModel.GameState == FsmState.MY_TURN_THROW &&
                   parent.gameObject.Equals(hand.gameObject);
        }

        /// <summary>
        /// Ends the drag started by OnPointerDown. OnApplicationPause and a later card's press call
        /// it with null, which works because eventData is never read.
        /// </summary>
        public void OnPointerUp(PointerEventData eventData)
        {
            if (gameModel == null)
            {
                LogClick("GameModel is empty.");
                return;
            }

            LogClick("U-" + RawIndex + "-" + gameModel.HandState);

            if (!isClickable() || !mouseDownExecuted)
            {
                LogClick("OnPointerUp cancelled. isClickable = " + isClickable() + ", mouseDownExecuted = " +
                         mouseDownExecuted);
                return;
            }

            // Selection and hand state are reset before deciding the outcome, so both a successful
            // and a refused throw leave the hand STABLE.
            gameModel.selectedCard = null;
            gameModel.HandState = HandState.STABLE;
            mouseDownExecuted = false;

            float proximity = GetTableProximity(true);
            var mousePosition = userInput.mousePosition();
            // The throw area is near the pile or deck (proximity < 1), or the right half of the
            // screen above the hand's threshold. For example, on a 1080-wide screen, a release at
            // x 700 above the threshold counts even far from the pile.
            bool insideThrowArea = proximity < 1 || mousePosition.x > ViewUtil.ScreenWidth * .5f && mousePosition.y > hand.Threshold;

            if (insideThrowArea && gameModel.GameState == FsmState.MY_TURN_THROW)
            {
                LogClick("PointerUp called when the card was inside throw area. Card = " + RawIndex);
                // On a successful throw the card stops accepting clicks, moves into the pile's
                // coordinate system, and disables the pile and deck. The method then returns
                // early, so the listener's EndDrag is not called.
                if (gameModel.unthrowable != this && CanThrowCard())
                {
                    InstanceClickable = false;
                    // Take the card into the pile's coordinate system to make it look comfortable without needing any recalculations.
                    pile.AddCard(this, false, proximity, true);
                    pile.Disable();
                    deck.Disable();
                    hand.ThrowCard(this);
                    return;
                }
                else
                {
                    LogClick(string.Format("Card throw failed, UnthrowableCard = {0}, canThrowCard = {1}",
                        gameModel.unthrowable, CanThrowCard()));

                    if (!CanThrowCard())
                    {
                        LogClick(
                            string.Format(
                                "CanThrowCard returned false-> shouldBlockCard = {0}, timeBetweenPickAndPlay = {1} or fromDeck = {2}",
                                ShouldBlockCard(), Time.time - mouseDownTime,
                                parent.gameObject.Equals(deck.gameObject)));
                    }
                }
            }
            else if (gameModel.GameState == FsmState.MY_TURN_THROW)
            {
                // On a release outside the throw area during the throw turn, the hand threshold is
                // recomputed and the pointer and camera values are logged.
                LogClick("Recalculating threshold");
                hand.CalculateThreshold();

                LogClick("PointerUp called when the card was outside throw area. Card = " + RawIndex);
                LogClick("Proximity: " + proximity);
                LogClick("xPos: " + mousePosition.x + " & xLimit: " + ViewUtil.ScreenWidth * .5f);
                LogClick("yPos: " + mousePosition.y + " & yLimit(Threshold): " + hand.Threshold);
                LogClick("Camera position: " + GinCamera.MainCamera.transform.position);
                LogClick("Camera rotation: " + GinCamera.MainCamera.transform.localEulerAngles);
            }

            // DragEnabled is set to true on every accepted press, so EndDrag runs unless something
            // cleared it during the drag.
            if (DragEnabled)
            {
                listener.EndDrag(this);
                LogClick("EndDrag called for " + listener);
            }
            else
            {
                LogClick("EndDrag is not called for the listener.");
            }
        }

        /// <summary>
        /// Needs gameScreen from StaticInitialize. With no GameModel, a fixed message is logged
        /// instead of the text. forceLog bypasses the shouldLogClicks setting.
        /// </summary>
        private void LogClick(string text, bool forceLog = false)
        {
            if (gameModel == null)
            {
                gameScreen.logger.I("GameModel is null.");
                return;
            }

            if (gameModel.shouldLogClicks || forceLog)
            {
                gameScreen.logger.I("CardLogger:: " + text);
            }
        }

        public bool isClickable()
        {
            return Clickable && InstanceClickable;
        }

        /// <summary>
        /// Tweens the local position and skips targets closer than 0.001 units. A positive duration
        /// makes the card unclickable until the tween completes. OnComplete then sets
        /// InstanceClickable back to true, even if it was false before.
        /// </summary>
        public void Move(Vector3 destination, float duration = .25f)
        {
            if (Vector3.Distance(transform.localPosition, destination) < 0.001f)
            {
                return;
            }

            if (moveTween != null && DOTween.IsTweening(moveTween))
            {
                DOTween.Kill(moveTween);
                moveTween = null;
            }

            if (duration > 0)
            {
                InstanceClickable = false;
            }

            moveTween = transform.DOLocalMove(destination, duration).OnComplete(() =>
            {
                InstanceClickable = true;
                moveTween = null;
            });
        }

        /// <summary>
        /// Each axis is compared modulo 360, so a target of 370 on an axis currently at 10 counts
        /// as already reached. The tween runs for the duration passed in.
        /// </summary>
        public void Rotate(Vector3 desiredRotation, float duration = .25f)
        {
            var currentRotation = transform.localRotation.eulerAngles;
            var xRotation = Mathf.Abs(desiredRotation.x % 360 - currentRotation.x % 360) % 360;
            var yRotation = Mathf.Abs(desiredRotation.y % 360 - currentRotation.y % 360) % 360;
            var zRotation = Mathf.Abs(desiredRotation.z % 360 - currentRotation.z % 360) % 360;
            var isTheSame = xRotation < 0.01f && yRotation < 0.01f && zRotation < 0.01f;
            
            if (isTheSame) return;
            
            // Kills the previous rotation tween so only the newest target is pursued.
            if (rotateTween != null && DOTween.IsTweening(rotateTween))
            {
                DOTween.Kill(rotateTween);
                rotateTween = null;
            }

            rotateTween = transform.DOLocalRotate(new Vector3(desiredRotation.x, desiredRotation.y, desiredRotation.z),
                duration).OnComplete(() =>
            {
                rotateTween = null;
            });
        }

        /// <summary>
        /// Restarts the fan sort. A new call stops a sort still in progress, so the card heads
        /// straight for the latest destination.
        /// </summary>
        public void Sort(Vector3 destination, float fanRadius, float duration = .25f)
        {
            if (sort != null)
                StopCoroutine(sort);

            sort = SortCoroutine(destination, fanRadius, duration);
            StartCoroutine(sort);
        }

        /// <summary>
        /// Only the x scale is compared against the target, and z is always tweened to 1.
        /// </summary>
        public void Scale(float endScale, float duration = .25f)
        {
            if (Mathf.Abs(endScale - transform.localScale.x) < 0.001f)
            {
                return;
            }

            if (scaleTween != null && DOTween.IsTweening(scaleTween))
            {
                DOTween.Kill(scaleTween);
                scaleTween = null;
            }

            scaleTween = transform.DOScale(new Vector3(endScale, endScale, 1), duration).OnComplete(() =>
            {
                scaleTween = null;
            });
        }

        /// <summary>
        /// Restarts the deal animation, stopping an unfinished one so only one deal drives the card
        /// at a time.
        /// </summary>
        public void DealToSelf(Vector3 destination, float flyDuration = .3f,
            float flipDuration = .2f, float addDuration = .1f)
        {
            if (dealToSelf != null)
                StopCoroutine(dealToSelf);

            dealToSelf = DealToSelfCoroutine(destination, flyDuration, flipDuration, addDuration);
            StartCoroutine(dealToSelf);
        }

        /// <summary>
        /// The knock is a gin when the hand's deadwood minus this card's value is zero or less. For
        /// example, deadwood 7 and a card of value 7 gives 0, so it is a gin. The flight, tint,
        /// lens and camera coroutines are queued on one CoroutineChain, and on gin the flame trail
        /// is added after a further 1.07-second delay.
        /// </summary>
        public void KnockForPlayer(Action callback)
        {
            var isGin = (gameModel.DeadwoodValue - Value) <= 0;

            CoroutineChain chain = CoroutineChain.StartChain(StartCoroutine);
            chain
                .Parallel(PlayerKnockCoroutine(callback, isGin))
                .Parallel(KnockColorChangeCoroutine())
                .Parallel(KnockLensCoroutine())
                .Delay(.1f)
                .Parallel(KnockCameraCoroutine());

            if (isGin)
            {
                chain.Delay(1.07f).Add(flameTrail.Play);
            }

            chain.Start();
        }

        /// <summary>
        /// The opponent's knock queues only the flight and camera coroutines, with no tint-to-dark
        /// or lens effect.
        /// </summary>
        public void KnockForOpponent(Action callback, bool animate = true)
        {
            CoroutineChain.StartChain(StartCoroutine)
                .Parallel(OpponentKnockCoroutine(callback, animate))
                .Delay(.1f)
                .Parallel(KnockCameraCoroutine())
                .Start();
        }

        /// <summary>
        /// Moves x linearly toward the destination and puts y on a circle of radius fanRadius
        /// centred at (0, −fanRadius). This bends the hand into an arc, and z stays at its start
        /// value. For example, with fanRadius 10, x = 6 gives y = 8 − 10 = −2, and x = 0 gives y =
        /// 0. Any x farther than fanRadius from zero would hand Mathf.Sqrt a negative value.
        /// </summary>
        public IEnumerator SortCoroutine(Vector3 destination, float fanRadius, float duration)
        {
            var initialPosition = transform.localPosition;
            PeakCoroutine motionCoroutine = (t) =>
            {
                var currentX = Mathf.Lerp(initialPosition.x, destination.x, t);
                var currentY = Mathf.Sqrt(Mathf.Pow(fanRadius, 2) - Mathf.Pow(currentX, 2)) - fanRadius;
                transform.localPosition = new Vector3(currentX, currentY, initialPosition.z);
            };

            return ViewUtil.BaseCoroutine(motionCoroutine, duration, motionInterpolation, () => { sort = null; });
        }

        /// <summary>
        /// Runs two timed phases and then gives the card to the hand. The first phase flies the
        /// card along a straight world-space line while turning it up to 180° about z. The second
        /// flips its x angle toward 150°. elapsedTime can overshoot a phase duration on the last
        /// frame. Lerp and LerpAngle clamp t to 1, so the flip ends exactly on its target.
        /// </summary>
        public IEnumerator DealToSelfCoroutine(Vector3 destination, float flyDuration, float flipDuration,
            float addDuration)
        {
            float elapsedTime = 0;
            Vector3 initialPosition = transform.position;
            Vector3 initialRotation = transform.eulerAngles;

            // Fly
            while (elapsedTime < flyDuration)
            {
                elapsedTime += Time.deltaTime;

                float t = motionInterpolation.Evaluate(elapsedTime / flyDuration);
                transform.position = Vector3.Lerp(initialPosition, destination, t);
                transform.eulerAngles = new Vector3(
                    initialRotation.x,
                    initialRotation.y,
                    initialRotation.z - Mathf.Lerp(0, 180, t)
                );

                yield return null;
            }

            // Flip
            elapsedTime = 0;
            // The flip starts from the pose the fly phase ended in, not from the original
            // rotation.
            initialRotation = transform.eulerAngles;

            while (elapsedTime < flipDuration)
            {
                elapsedTime += Time.deltaTime;

                float t = elapsedTime / flipDuration;
                float angle = Mathf.LerpAngle(initialRotation.x, 150f, t);

                transform.eulerAngles = new Vector3(
                    angle,
                    initialRotation.y,
                    initialRotation.z
                );

                yield return null;
            }

            hand.AddCard(this, addDuration);
        }

        /// <summary>
        /// Flies the card from its current pose onto the top of the pile over KNOCK_DURATION. Its
        /// rotation comes from Bezier.GetPoint over three orientations: the current one, a fixed
        /// tilt, and the pile rotation plus this card's angleDeviation, so it lands matching the
        /// pile scatter.
        /// </summary>
        public IEnumerator PlayerKnockCoroutine(Action callback, bool isGin)
        {
            // Build a quaternion array as knock's prerequisite
            Quaternion[] points = {
                transform.rotation
                , Quaternion.Euler(new Vector3(-50, 45, 10))
                , pile.transform.rotation * Quaternion.Euler(new Vector3(0, 0, angleDeviation))
            };

            // Initialize knock path
            pKnockPath.SetControlPoint(0, pKnockPath.transform.InverseTransformPoint(transform.position));
            // The path's ends are the card's current position and the pile's top card position,
            // converted into the path's local space.
            pKnockPath.SetControlPoint(3, pKnockPath.transform.InverseTransformPoint(pile.TopCardPosition));

            SetShadowOffset(Vector3.zero);

            // Start trail
            knockTrail.Play();

            PeakCoroutine knock = (t) =>
            {
                transform.rotation = Bezier.GetPoint(t, points);

                if (isGin)
                {
                    // A gin adds two full spins about local y during the first 40% of the
                    // interpolation. For example, t = 0.2 gives 360°, and at t ≥ 0.4 it holds at
                    // 720°, which leaves the final orientation unchanged.
                    transform.Rotate(0, 720 * Mathf.Min(1, t / .4f), 0);
                }

                transform.position = pKnockPath.GetPoint(t);
            };

            yield return ViewUtil.BaseCoroutine(knock, KNOCK_DURATION, knockCurve,
                () =>
                {
                    // When the flight ends, the card joins the pile and the deck bounces. The
                    // trail stops and the callback runs if given.
                    pile.AddCard(this, true);

                    deck.Bounce();

                    knockTrail.Stop();

                    if (callback != null)
                    {
                        callback();
                    }
                });
        }

        /// <summary>
        /// Like the player knock, but the flight starts from the opponent's screen position with
        /// fixed starting orientations. The card's tint is animated inside the same per-frame step.
        /// </summary>
        public IEnumerator OpponentKnockCoroutine(Action callback, bool animate = true)
        {
            // Build a quaternion array as knock's prerequisite
            Quaternion[] points =
            {
                Quaternion.Euler(new Vector3(-60, 0, -90))
                , Quaternion.Euler(new Vector3(0, 20, 75))
                , pile.transform.rotation * Quaternion.Euler(new Vector3(0, 0, angleDeviation))
            };

            Vector3 opponentPosition = gameScreen.OpponentPosition;

            oKnockPath.SetControlPoint(0, pKnockPath.transform.InverseTransformPoint(opponentPosition));
            oKnockPath.SetControlPoint(3, pKnockPath.transform.InverseTransformPoint(pile.TopCardPosition));

            PeakCoroutine knock = (t) =>
            {
                // This nested lerp is a quadratic Bézier from gray through darkGray to white. At t
                // = 0 it is gray, at t = 1 it is white, and at t = 0.5 it is halfway between the
                // two midpoints.
                ginCard.Tint = Color.Lerp(Color.Lerp(CardColor.gray, CardColor.darkGray, t),
                    Color.Lerp(CardColor.darkGray, Color.white, t), t);
                transform.rotation = Bezier.GetPoint(t, points);
                transform.position = oKnockPath.GetPoint(t);
            };

            yield return ViewUtil.BaseCoroutine(knock, KNOCK_DURATION, knockCurve,
                () =>
                {
                    pile.AddCard(this, true);
                    deck.Bounce();
                    if (callback != null)
                    {
                        callback();
                    }
                });
        }

        /// <summary>
        /// Sets the DARK highlight first, so SetHighlight applies gray and hides the ring. It then
        /// runs the same gray-to-white tint curve as the opponent knock, shaped by colorCurve.
        /// </summary>
        private IEnumerator KnockColorChangeCoroutine()
        {
            Highlight = CardModel.HighlightType.DARK;

            PeakCoroutine colorChange = t =>
            {
                ginCard.Tint = Color.Lerp(Color.Lerp(CardColor.gray, CardColor.darkGray, t),
                    Color.Lerp(CardColor.darkGray, Color.white, t), t);
            };

            yield return ViewUtil.BaseCoroutine(colorChange, KNOCK_DURATION, colorCurve);
        }

        private IEnumerator KnockLensCoroutine()
        {
            Image knockLens = gameScreen.knockLens;
            knockLens.gameObject.SetActive(true);

            PeakCoroutine lens = t =>
            {
                Color color = knockLens.color;
                // Alpha is 0.5 − (2t − 1)^4. It peaks at 0.5 when t = 0.5 and is −0.5 at t = 0 and
                // t = 1, so the lens is visible only while t is about 0.08 to 0.92.
                color.a = -Mathf.Pow((2 * t) - 1, 4) + 0.5f;
                knockLens.color = color;
            };

            yield return ViewUtil.BaseCoroutine(lens, KNOCK_DURATION, knockCurve,
                () =>
                {
                    knockLens.gameObject.SetActive(false);
                });
        }

        /// <summary>
        /// Kills any camera tween, zooms the field of view to 25 over 1.7 seconds using the knock
        /// ease curve, and waits the same time so the chain step lasts as long as the zoom.
        /// </summary>
        private IEnumerator KnockCameraCoroutine()
        {
            if (DOTween.IsTweening(GinCamera.MainCamera))
            {
                DOTween.Kill(GinCamera.MainCamera);
            }

            Tween tween = GinCamera.MainCamera.DOFieldOfView(25, KNOCK_DURATION - .1f);
            tween.SetEase(knockCameraInterpolation);

            yield return new WaitForSeconds(KNOCK_DURATION - .1f);
        }

        /// <summary>
        /// Shifts local z by the bounce curve's value times BOUNCE_HEIGHT each frame, keeping x and
        /// y. The card ends at its start z only if the curve's last sampled value is 0.
        /// </summary>
        public IEnumerator BounceCoroutine()
        {
            float elapsedTime = 0;
            float initialZ = transform.localPosition.z;

            while (elapsedTime < BOUNCE_DURATION)
            {
                elapsedTime += Time.deltaTime;

                float t = bounce.Evaluate(elapsedTime / BOUNCE_DURATION);

                transform.localPosition = new Vector3(
                    transform.localPosition.x,
                    transform.localPosition.y,
                    initialZ - t * BOUNCE_HEIGHT
                );

                yield return null;
            }
        }

        /// <summary>
        /// Looks up an atlas region by name and writes its four corner UVs to the quad. The atlas
        /// offsets are parsed once and cached for all cards. An unknown name throws
        /// ArgumentException.
        /// </summary>
        private void SetQuadUV(ref Mesh quad, string spriteName)
        {
            const string path = CARD_ATLAS;

            if (offsetDictionary == null)
            {
                offsetDictionary = AtlasParser.GetOffsets(path);
            }

            SpriteInfo sprite;
            if (offsetDictionary.TryGetValue(spriteName, out sprite))
            {
                // The UVs cover the rectangle from uv1 to uv2. The order has to match the quad's
                // vertex order, or the ring image is mirrored or rotated.
                quad.uv = new[]
                {
                    sprite.uv1,
                    sprite.uv2,
                    new Vector2(sprite.uv2.x, sprite.uv1.y),
                    new Vector2(sprite.uv1.x, sprite.uv2.y)
                };
            }
            else
            {
                throw new ArgumentException("Can't find sprite with name " + spriteName);
            }
        }

        /// <summary>
        /// Skipped when the ring object is inactive. BLUE, GREEN and YELLOW each pick a ring image,
        /// and every other highlight hides the ring's renderer.
        /// </summary>
        private void SetRingColor()
        {
            if (!ringGameObject.activeSelf)
            {
                return;
            }

            Renderer renderer = ringGameObject.GetComponent<Renderer>();
            Mesh mesh = GetMesh(ringGameObject);

            renderer.enabled = true;

            switch (model.Highlight)
            {
                case CardModel.HighlightType.BLUE:
                    SetQuadUV(ref mesh, "cardRing_blue");
                    break;
                
                case CardModel.HighlightType.GREEN:
                    SetQuadUV(ref mesh, "cardRing_green");
                    break;
                
                case CardModel.HighlightType.YELLOW:
                    SetQuadUV(ref mesh, "cardRing_yellow");
                    break;
                
                default:
                    renderer.enabled = false;
                    break;
            }
        }

        /// <summary>
        /// MeshFilter.mesh gives this object its own mesh instance, so UV changes affect only this
        /// card's ring.
        /// </summary>
        private Mesh GetMesh(GameObject go)
        {
            MeshFilter filter = go.GetComponent<MeshFilter>();
            return filter.mesh;
        }

        /// <summary>
        /// Fetches the PeakCard itself because the Highlight setter can run before Initialize. It
        /// tints the face for the current highlight and then refreshes the ring.
        /// </summary>
        private void SetHighlight()
        {
            if (ginCard == null)
            {
                ginCard = GetComponent<PeakCard>();
            }

            switch (model.Highlight)
            {
                case CardModel.HighlightType.NORMAL:
                    ginCard.SetColor(Color.white);
                    SetRingColor();
                    break;
                
                case CardModel.HighlightType.DARK:
                    ginCard.SetColor(CardColor.gray);
                    SetRingColor();
                    break;
                
                case CardModel.HighlightType.BLUE:
                    ginCard.SetColor(CardColor.blue);
                    SetRingColor();
                    break;
                
                case CardModel.HighlightType.GREEN:
                    ginCard.SetColor(CardColor.green);
                    SetRingColor();
                    break;
                
                case CardModel.HighlightType.YELLOW:
                    ginCard.SetColor(CardColor.yellow);
                    SetRingColor();
                    break;
            }
        }

        /// <summary>
        /// Throwing needs an unblocked card. A card pressed while its parent was the deck must also
        /// have been held longer than MIN_TIME_BETWEEN_PICK_AND_THROW. For example, a press at 10.0
        /// s and release at 10.6 s on a deck card is refused.
        /// </summary>
        private bool CanThrowCard()
        {
            return !ShouldBlockCard() &&
                   (Time.time - mouseDownTime > MIN_TIME_BETWEEN_PICK_AND_THROW ||
                    !parent.gameObject.Equals(deck.gameObject));
        }

        /// <summary>
        /// Value equality on raw index, rank and suit. The exact runtime types must match, so a
        /// subclass instance never equals a plain Card.
        /// </summary>
        public override bool Equals(object value)
        {
            if (ReferenceEquals(null, value))
            {
                return false;
            }

            if (ReferenceEquals(this, value))
            {
                return true;
            }

            if (value.GetType() != GetType())
            {
                return false;
            }

            return IsEqual((Card) value);
        }

        public bool Equals(Card card)
        {
            if (ReferenceEquals(null, card))
            {
                return false;
            }

            if (ReferenceEquals(this, card))
            {
                return true;
            }

            return IsEqual(card);
        }

        private bool IsEqual(Card card)
        {
            return
                Equals(RawIndex, card.RawIndex) &&
                Equals(Rank, card.Rank) &&
                Equals(Suit, card.Suit);
        }

        /// <summary>
        /// Combines the same three fields used by IsEqual in the FNV-1 pattern (multiply by the
        /// prime, then XOR). Equal cards therefore hash alike, and unchecked lets the products wrap
        /// around instead of throwing.
        /// </summary>
        public override int GetHashCode()
        {
            unchecked
            {
                const int FNV_OFFSET_BASIS_32 = (int) 2166136261U;
                const int FNV_PRIME_32 = 16777619;

                int local = FNV_OFFSET_BASIS_32;

                local = (local * FNV_PRIME_32) ^ RawIndex.GetHashCode();
                local = (local * FNV_PRIME_32) ^ Rank.GetHashCode();
                local = (local * FNV_PRIME_32) ^ Suit.GetHashCode();

                return local;
            }
        }
    }
}
