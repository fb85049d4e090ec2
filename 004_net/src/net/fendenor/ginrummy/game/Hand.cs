/*
 * Lays out a player's hand of up to eleven cards as a fan along a circular arc around fanCenter.
 * It keeps three things in step: the cards slot array, the precomputed slot positions and
 * rotations, and the cards on screen. Initialize must run first, because dragging, sorting and fan
 * rotation all read the slot tables, sliceAngle and Threshold that it fills. A drag empties the
 * dragged card's slot in BeginDrag, moves that single gap along the array in Drag as the card
 * passes over other slots, and refills a slot in EndDrag; throwing, knocking or returning a card
 * clears a slot and compacts the rest. After each change the sets are rechecked through the
 * CardSorter, highlights and the deadwood total are written to GameModel, and IHandListener
 * objects and signals are told of picks and throws.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using Fabric.Crashlytics;
using net.fendenor.gaminglib.audio;
using net.fendenor.gaminglib.bezier;
using net.fendenor.gaminglib.card;
using net.fendenor.gaminglib.logger;
using net.fendenor.ginrummy.signals;
using net.fendenor.ginrummy.util;
using net.fendenor.ginrummy.util.statemachine;
using strange.extensions.mediation.impl;
using UnityEngine;

namespace net.fendenor.ginrummy.game
{
	/// <summary>
	/// Acts as the ICardListener for every card it holds; Prepare and PickCard call
	/// ChangeListenerTo(this), so the card's drag callbacks arrive at BeginDrag, Drag and EndDrag
	/// here.
	/// </summary>
	public class Hand : View, ICardListener
	{
		/// <summary>
		/// Eleven slots: the normal ten plus one for the extra card held during the player's throw
		/// turn. The cards, position and rotation arrays are all sized by this value.
		/// </summary>
		public const int			MAX_CARD_SIZE	    = 11;
		public const int			NORMAL_CARD_COUNT	= 10;
        public const float        Y_ROTATION          = -1f;

        private const float       SORT_ANIMATION_DURATION = 0.5f;
        private const float       ROTATION_DURATION   = 0.25f;

        [Inject]
		public GameModel					gameModel				{ get; set; }
        [Inject]
        public IAudioManager				audioManager			{ get; set; }
        [Inject]
        public HandCardBeganDraggingSignal	handCardBeganDraggingSignal { get; set; }
        [Inject]
        public PlayerThrewCardSignal		playerThrewCardSignal	{ get; set; }
        [Inject]
        public CardIndexChangedByDraggingSignal cardIndexChangedByDraggingSignal { get; set; }
        [Inject]
        public RestoreGameRequestSignal		restoreGameRequestSignal { get; set; }
        [Inject]
        public IPeakLogger					logger					{ get; set; }
        [Inject]
        public SettingsModel                settingsModel           { get; set; }
        [Inject]
        public UserModel                    userModel               { get; set; }

		/// <summary>
		/// Pile that receives returned cards; CalculateThreshold also uses its on-screen height.
		/// </summary>
		public Pile							pile;
 		public GameObject					fanCenter;
        /// <summary>
        /// Screen-space y value that separates the hand zone from the pile zone while a card is
        /// dragged; CalculateThreshold sets it.
        /// </summary>
        public float						Threshold               { get; private set; }
		/// <summary>
		/// Spline whose first and last control points are rewritten on each animated return, so the
		/// card flies from its slot to the pile top.
		/// </summary>
		public BezierSpline					autoPlayPath;
        /// <summary>
        /// GameObjects that are each expected to carry an IHandListener component; PickCard and
        /// ThrowCard notify them in list order.
        /// </summary>
        public List<GameObject>				listeners;

        /// <summary>
        /// Local centre of the fan arc, cached in Initialize; its absolute y value is the fan
        /// radius.
        /// </summary>
        private         Vector3				fanCenterPosition;
        /// <summary>
        /// Difference in z angle between neighbouring slots, measured as slot 0 minus slot 1.
        /// </summary>
        private         float				sliceAngle;
		private         float				separation;
        /// <summary>
        /// The fan rotation currently running, kept so that a newly started rotation can stop it
        /// first.
        /// </summary>
        private         IEnumerator			rotationCoroutine;
        /// <summary>
        /// Shadow offset applied to each card as it is added, picked or dropped.
        /// </summary>
        public readonly Vector3			SHADOW_OFFSET = new Vector3(-0.17f, 0f,  -0.012f);
		/// <summary>
		/// Set by BeginDrag and cleared by EndDrag and ThrowCard; EndDrag dispatches the
		/// index-changed signal only while it is set.
		/// </summary>
		private         bool				dragDidBegin;
        /// <summary>
        /// Set when a card is picked from the deck or pile; the next EndDrag clears it and may
        /// start a delayed auto sort.
        /// </summary>
        private         bool				didPickCard;

        private         CardSorter			cardSorter			= new CardSorter();
        private         AutoSorter          autoSorter          = new AutoSorter();

        /// <summary>
        /// Slot array in which null means empty. Slot i is shown at position[i] with rotation[i],
        /// both in this transform's local space.
        /// </summary>
        public readonly Card[]				cards               = new Card[MAX_CARD_SIZE];
        public readonly Vector3[]			position            = new Vector3[MAX_CARD_SIZE];
        public readonly Vector3[]			rotation            = new Vector3[MAX_CARD_SIZE];
		private         bool				initialized;
		/// <summary>
		/// dragIndex is the slot the dragged card left; lastIndex is the slot currently under it,
		/// whose neighbours are scaled up.
		/// </summary>
		private         int					dragIndex;
		private         int					lastIndex;
		/// <summary>
		/// Reused by ToString so that no new builder is created on each call.
		/// </summary>
		private         StringBuilder		sb                  = new StringBuilder();

        public CardSorter CardSorter { get { return cardSorter; } }

        /// <summary>
        /// Scans all eleven slots. A card being dragged is not counted, because BeginDrag empties
        /// its slot.
        /// </summary>
        public int CardCount
        {
            get
            {
                var c = 0;
                for (int i = 0; i < cards.Length; i++)
                {
                    if (cards[i] != null)
                    {
                        c++;
                    }
                }
                return c;
            }
        }

		/// <summary>
		/// Runs once; any later call returns immediately.
		/// </summary>
		public void Initialize()
		{
            if (initialized) {
                return;
            }
			initialized = true;
            fanCenterPosition   = fanCenter.transform.localPosition;
            // Horizontal distance between slot centres, scaled to the screen's size ratio.
            separation          = ViewUtil.GetScreenSizeRatio();
			logger.I("Card separation: " + separation);
            // Fills the tables for all eleven slots, including the slot beyond the normal ten.
            for (var i = 0; i < MAX_CARD_SIZE; i++)
            {
                position[i]     = CalculatePosition(i);
                rotation[i]     = CalculateRotation(position[i]);
            }

            // One fan step in degrees. CalculateIndex divides by it, and TenCardRotation uses a
            // fraction of it.
            sliceAngle = rotation[0].z - rotation[1].z;
            TenCardRotation();
			CalculateThreshold();
		}

        public void CalculateThreshold()
		{
            // Threshold lies three quarters of the way from the hand to the pile in screen y. For
            // example, a hand at y 100 and a pile at y 500 give 100 + 400 * 0.75 = 400. It
            // reflects the camera and layout at the time of the call.
            var from = GinCamera.MainCamera.WorldToScreenPoint( transform.position );
            var to = GinCamera.MainCamera.WorldToScreenPoint( pile.transform.position );
            var range = to.y - from.y;
            Threshold = from.y + range * 0.75f;
        }


        /// <summary>
        /// Does the same bookkeeping as the animated return, but the card jumps straight to the
        /// pile top. The slot is looked up before the card leaves the array.
        /// </summary>
        public void ReturnCardToPileImmediate(Card cardToRemove)
        {
            var index = cardSorter.FindIndex(cards, cardToRemove);
            cardToRemove.transform.position = pile.TopCardPosition;
            UpdateHandAfterReturnCardToPile(cardToRemove, index, false);
        }

        /// <summary>
        /// Coroutine that does nothing on an empty hand. When no card is given, the card in slot
        /// NORMAL_CARD_COUNT, the eleventh slot, is returned.
        /// </summary>
        public IEnumerator ReturnCardToPile(Card cardToRemove = null, bool animate = true)
        {
            if (IsEmpty())
            {
                yield break;
            }
            if (cardToRemove == null)
            {
                cardToRemove = cards[NORMAL_CARD_COUNT];
            }

            // The slot is needed before the flight, so that its local position can be turned into
            // the world start point.
            var index = cardSorter.FindIndex(cards, cardToRemove);
            if (animate)
            {
                // Only the two end control points are moved; the inner points keep their values.
                Vector3 cardWorldPos     = transform.TransformPoint(position[index]);
                Vector3 pileWorldPos     = pile.TopCardPosition;

                // send card => pile
                autoPlayPath.SetControlPoint(0, autoPlayPath.transform.InverseTransformPoint(cardWorldPos));
                autoPlayPath.SetControlPoint(3, autoPlayPath.transform.InverseTransformPoint(pileWorldPos));

                // Runs for SORT_ANIMATION_DURATION seconds. It eases t through the card's
                // motionInterpolation curve and turns the card toward the pile's rotation.
                var elapsedTime = 0f;
                var duration    = SORT_ANIMATION_DURATION;
                var initialRotation = cardToRemove.transform.rotation;
                while (elapsedTime < duration)
                {
                    elapsedTime += Time.deltaTime;

                    var t = cardToRemove.motionInterpolation.Evaluate(elapsedTime / duration);
                    cardToRemove.transform.position = autoPlayPath.GetPoint(t);
                    cardToRemove.transform.rotation = Quaternion.Lerp(initialRotation, pile.transform.rotation, t);
                    yield return null;
                }
            } else {
                cardToRemove.transform.position = pile.TopCardPosition;
            }
            // The pile add and the array update happen only after the flight has finished.
            UpdateHandAfterReturnCardToPile(cardToRemove, index, animate);
        }

        /// <summary>
        /// The pile takes the card, the slot is cleared, the array is compacted and repositioned,
        /// and the fan is re-rotated. Sets and highlights are recomputed last, on the compacted
        /// array.
        /// </summary>
        private void UpdateHandAfterReturnCardToPile(Card cardToRemove, int index, bool animate = true) {
            pile.AddCard(cardToRemove, false, 0f, animate);
            cards[index] = null;
            ReorderHand();
            RotateAroundCenter();
            cardSorter.CheckForSets(cards);
            SetDeadwoodAndCardHighlights();
        }

        /// <summary>
        /// Looks the card up by raw index and switches off its dragging before it moves. If no card
        /// has that raw index, null is passed on, and the other overload then returns the eleventh
        /// slot instead.
        /// </summary>
        public IEnumerator ReturnCardToPile(int rawIndex, bool animate = true)
        {
            var cardToRemove = FindCardByRawIndex(rawIndex);
            if (cardToRemove != null) {
                cardToRemove.DragEnabled = false;
            }
            return ReturnCardToPile(cardToRemove, animate);
        }

        /// <summary>
        /// Reorders the slots through AutoSorter, recomputes highlights and deadwood, then animates
        /// each card to its new slot over half a second.
        /// </summary>
        public void AutoSortCards()
        {
            autoSorter.SortCards(cards, cardSorter);
            SetDeadwoodAndCardHighlights();
            InvalidateCardPositions(SORT_ANIMATION_DURATION);
        }

        /// <summary>
        /// A duplicate add keeps the card's existing slot and is reported to Crashlytics, rather
        /// than placing the card in a second slot. Otherwise the first empty slot is used.
        /// </summary>
        public void AddCard(Card card, float duration = 0.1f)
        {
            int index;
            if (ContainsCard(card)) {
                index = FindIndex(card);
                Crashlytics.RecordCustomException("AddCard", "Card already exists in the hand.", string.Empty);
            } else {
                index = cardSorter.FindIndex(cards, null);
            }
			cards[index] = card;

            // The slot is filled either way; the visual setup runs only for a non-null, active
            // card.
            Vector3 candidatePosition = position[index];
            if (card != null && card.isActiveAndEnabled)
            {
                Prepare(card, index);
                card.SetShadowOffset(SHADOW_OFFSET);
                card.Move(candidatePosition, duration);
                card.Scale(Card.DEFAULT_SCALE, duration);
            }
        }

		/// <summary>
		/// Each listener gets DECK when the card's parent object is named "Deck", and PILE for any
		/// other parent. This relies on the card still being under its source object when the call
		/// is made.
		/// </summary>
		public void PickCard(Card card)
		{
            for (var i = 0; i < listeners.Count; i++)
			{
                var handListener = listeners[i].GetComponent(typeof(IHandListener)) as IHandListener;
                var cardHolder = card.transform.parent.gameObject;
				if (cardHolder.name.Equals("Deck")) {
					handListener.CardPick(card, CardSource.DECK);
				}
				else {
					handListener.CardPick(card, CardSource.PILE);
				}
			}
			card.Highlight = CardModel.HighlightType.DARK;
			card.ChangeListenerTo(this);
            card.SetShadowOffset(SHADOW_OFFSET);
            RotateAroundCenter();
            // Marks the pick so that the following EndDrag can start the auto sort.
            didPickCard = true;
        }

        /// <summary>
        /// The knocked card leaves the hand: KnockForPlayer receives the callback, the slot is
        /// cleared, and the remaining cards close up and animate.
        /// </summary>
        public void KnockCard(Card card, Action callback)
        {
            card.InstanceClickable = false;

            audioManager.PlaySfx("Final throw card", true);
            var index = cardSorter.FindIndex(cards, card);
            card.KnockForPlayer(callback);
            cards[index] = null;
            ReorderHand();
            InvalidateCardPositions(SORT_ANIMATION_DURATION);
            RotateAroundCenter();
        }

        /// <summary>
        /// Parents the card to the hand and snaps it to the slot's rotation; the caller moves it
        /// into position.
        /// </summary>
        public void Prepare(Card card, int index)
        {
            card.Highlight = CardModel.HighlightType.DARK;
            card.transform.SetParent(transform);
            card.transform.localEulerAngles = rotation[index];
            card.ChangeListenerTo(this);
        }

		/// <summary>
		/// Normally BeginDrag has already emptied the thrown card's slot, so at most ten cards
		/// remain. Counting eleven means an extra card is present.
		/// </summary>
		public void ThrowCard(Card card)
		{
            if (CardCount >= MAX_CARD_SIZE)
            {
                logger.W("Card size is higher than expected :" + cards.Length);
                // Matches by RawIndex, not by object reference.
                var index = Array.FindIndex(cards, c => c != null && c.RawIndex == card.RawIndex);
                if (index >= 0) //card is defined in the hand
                {
                    logger.W("Found the excess card in hand, removing and procceeding.");
                    card.StopAllAnimations();
                    card.transform.parent = pile.transform;
                    ReturnCardToPile(card, true);
                    cards[index] = null;
                }
                else //card is not defined in hand
                {
                    // When the card is not in the hand, the throw stops here and a game restore is
                    // requested; listeners and playerThrewCardSignal are not notified.
                    logger.W("Excess card not found in hand, restoring game.");
                    card.StopAllAnimations();
                    restoreGameRequestSignal.Dispatch();
                    return;
                }
            }
            // Listeners hear about the throw before the sets, highlights and fan layout are
            // recomputed.
            PlayThrowCardSound(card.Rank);
            // check if current card is the player's last card.
			for (var i = 0; i < listeners.Count; i++)
			{
                var handListener = listeners[i].GetComponent(typeof(IHandListener)) as IHandListener;
				handListener.CardThrow(card);
			}

            // check for new set
            // update deadwood score
            // reorder cards in fan
            cardSorter.CheckForSets(cards);
            SetDeadwoodAndCardHighlights();
            RotateAroundCenter();
            // Closes the gap left by the thrown card and animates the cards into their new slots.
            ReorderHand();

            // Returns every card to default scale, undoing the neighbour enlargement left over
            // from the drag.
            for (var i = 0; i < cards.Length; i++)
            {
                if (cards[i] != null)
                {
                    cards[i].Scale(Card.DEFAULT_SCALE, ROTATION_DURATION);
                }
            }
            // Dispatched only after the hand has been reorganised.
            playerThrewCardSignal.Dispatch();
            dragDidBegin = false;
        }

        /// <summary>
        /// Always plays the throw sound. For a rank whose numeric value is 10 or more,
        /// Random.Range(0, 10) picks an integer from 0 to 9, so an extra line plays on about one
        /// throw in ten.
        /// </summary>
        private void PlayThrowCardSound(net.fendenor.gaminglib.card.RankType rank)
        {
            audioManager.PlaySfx("Throw card", true);

            if ((int)rank >= Hand.NORMAL_CARD_COUNT)
            {
                var a = UnityEngine.Random.Range(0, Hand.NORMAL_CARD_COUNT);
                if (a == 0)
                {
                    audioManager.PlayRandomSfx(new string[] {
                        "Biggest card thrown 1",
                        "Biggest card thrown 2",
                        "Biggest card thrown 3"});
                }
            }
        }

        /// <summary>
        /// Only cards whose transform position differs from their slot position are animated. Each
        /// such card's z is set from its slot, so slot 3 gets -0.003, layering overlapping cards in
        /// slot order. Sort then moves the card using the fan radius, the absolute value of
        /// fanCenter's y.
        /// </summary>
        public void InvalidateCardPositions(float duration = SORT_ANIMATION_DURATION)
        {
            for (var i = 0; i < cards.Length; i++) {
                var card = cards[i];
                if (card == null) {
                    continue;
                }

                if (!card.transform.position.Equals(position[i])) {
                    card.transform.localPosition = new Vector3(card.transform.localPosition.x, card.transform.localPosition.y, i * -0.001f);
                    card.Sort(position[i], Mathf.Abs(fanCenterPosition.y), duration);
                    card.Rotate(rotation[i], duration);
                }
            }
        }

        public void CheckForSets()
		{
            cardSorter.CheckForSets(cards);
        }

        /// <summary>
        /// Each card's highlight comes from the sets last recorded by CardSorter, so most callers
        /// here run CheckForSets just before. The sum of Value over the cards left DARK is the
        /// deadwood, which is written to gameModel.DeadwoodValue.
        /// </summary>
        public void SetDeadwoodAndCardHighlights()
        {
            var value = 0;
            var skipRun = cardSorter.IsSkipYellowHighlightNeeded();
            for (var i = 0; i < cards.Length; i++)
            {
                var card = cards[i];
                if (card == null)
                {
                    continue;
                }

                //get highlight type
                card.Highlight = cardSorter.GetCardHightlight(card, skipRun);

                //calculate deadwood
                if (card.Highlight == CardModel.HighlightType.DARK)
                {
                    value += card.Value;

                    // The unthrowable card and cardForGin are darkened after their highlight is
                    // set, so they stay visibly darker.
                    if (card == gameModel.unthrowable)
                    {
                        card.Darken();
                    }
                }
            }

            gameModel.DeadwoodValue = value;

            if (gameModel.cardForGin != null)
            {
                gameModel.cardForGin.Darken();
            }

            // The set-made sounds are judged on the set count just computed.
            PlayMadeSetSounds();
        }

        /// <summary>
        /// Uses the limited sort only when the feature flag is present and true; a null anywhere in
        /// the chain selects the sort that includes grouping.
        /// </summary>
        public void RunConsecutiveSort()
        {
            var limitedSort = userModel != null && userModel.features != null && userModel.features.card_sort != null && userModel.features.card_sort.FunctionalityLimited;
            if (limitedSort)
                autoSorter.RunSort(cards, cardSorter);
            else
                autoSorter.RunSortWithGroup(cards, cardSorter);
        }

        /// <summary>
        /// Uses the same flag check as RunConsecutiveSort; a limited hand gets the plain group
        /// sort.
        /// </summary>
        public void GroupConsecutiveSort()
        {
            var limitedSort = userModel != null && userModel.features != null && userModel.features.card_sort != null && userModel.features.card_sort.FunctionalityLimited;
            if (limitedSort)
                autoSorter.GroupSort(cards, cardSorter);
            else
                autoSorter.GroupSortWithRun(cards, cardSorter);
        }

        public UserHandData GetUserHandData()
        {
            return GetUserHandDataInternal(false);
        }

        public UserHandData GetUserHandDataForMeld(int throwCard)
        {
            return GetUserHandDataInternal(true, throwCard);
        }

        /// <summary>
        /// Builds the report from the cards currently in slots. The non-meld call passes throwCard
        /// -1.
        /// </summary>
        private UserHandData GetUserHandDataInternal(bool isMeld, int throwCard = -1)
        {
            var value = 0;
            var cardIdList = new List<int>();
            for (var i = 0; i < MAX_CARD_SIZE; i++)
            {
                var card = cards[i];
                if (card == null)
                {
                    continue; //card is empty or being dragged
                }
                if (isMeld && card.RawIndex == throwCard)
                {
                    continue;
                }
                // Only deadwood, the cards whose highlight ranks below YELLOW (the first meld
                // colour), is listed and counted; a throwCard of -1 excludes nothing.
                if (card.Highlight < CardModel.HighlightType.YELLOW)
                {
                    cardIdList.Add(card.RawIndex);
                    value += card.Value;
                }
            }
            // Group data comes from cardSorter using the same throwCard; the deadwood id list and
            // value come from the loop above.
            return new UserHandData(cardSorter.GetCardGroupData(throwCard), cardIdList, null, value);
        }

        /// <summary>
        /// Returns the first matching slot, or -1 when no card has that raw index.
        /// </summary>
        public int GetIndexFromRawIndex(int rawIndex)
        {
            for (var i = 0; i < cards.Length; i++)
            {
                if (cards[i] != null && cards[i].RawIndex == rawIndex)
                {
                    return i;
                }
            }
            return -1;
        }

        public Card GetCardFromRawIndex(int rawIndex)
        {
            var index = GetIndexFromRawIndex(rawIndex);
            return (index >= 0) ? cards[index] : null;
        }

        /// <summary>
        /// Picks the highest-ranked DARK card and skips unthrowableCard. On a tie the lower slot
        /// wins, because only a strictly greater rank replaces the current pick. With no deadwood,
        /// CardSorter is asked for a spare card from a set, given the unthrowable card's raw index
        /// or 0.
        /// </summary>
        public Card GetHighestDeadwood(Card unthrowableCard = null)
        {
            Card highest = null;
            for (var i = 0; i < cards.Length; i++)
            {
                var card = cards[i];
				if (card == unthrowableCard) {
					continue;
				}
                if (card != null && card.Highlight == CardModel.HighlightType.DARK)
                {
                    if (highest == null || card.Rank > highest.Rank)
                    {
                        highest = card;
                    }
                }
			}
            if (highest != null)
            {
                return highest;
            }
            int unthrowableRawIndex = gameModel != null && gameModel.unthrowable != null ? gameModel.unthrowable.RawIndex : 0;
            return cardSorter.GetSpareFromSet(unthrowableRawIndex);
        }

        /// <summary>
        /// Turns Touchable off for every held card. A card being dragged is not in the array, so it
        /// is not affected.
        /// </summary>
        public void Disable()
        {
			for (var i = 0; i < cards.Length; i++)
            {
                if (cards[i] == null) {
					continue;
				}
				cards[i].Touchable = false;
			}
		}

        public void Enable()
        {
			for (var i = 0; i < cards.Length; i++)
            {
                if (cards[i] == null) {
					continue;
				}
				cards[i].Touchable = true;
			}
		}

        public int FindIndex(Card card)
        {
            return cardSorter.FindIndex(cards, card);
        }

        /// <summary>
        /// Presence is inferred from whether FindIndex throws: any exception counts as absent, and
        /// a normal return counts as present.
        /// </summary>
        public bool ContainsCard(Card card)
        {
            try {
                cardSorter.FindIndex(cards, card);
                return true;
            } catch (Exception){
                return false;
            }
        }

        public Card FindCardByRawIndex(int rawIndex)
        {
            for (var i = 0; i < cards.Length; i++)
            {
                if (cards[i] != null && cards[i].RawIndex == rawIndex)
                {
                    return cards[i];
                }
			}
			return null;
		}

        /// <summary>
        /// The selected card is released first, so its drag ends before the slots are wiped. The
        /// sets are then cleared and HandState returns to STABLE.
        /// </summary>
        public void ResetHand()
        {
            ReleaseSelectedCard();
			for (int i = 0; i < cards.Length; i++) {
				cards[i] = null;
			}
            cardSorter.ClearSets();
            gameModel.HandState = HandState.STABLE;
        }

        public void ScaleDownLastIndex()
        {
            IndexScaleDown(lastIndex);
        }

        /// <summary>
        /// Closes one gap: every slot after the first null shifts left by one, and the last slot is
        /// emptied. For example, [A, null, B, C, null…] becomes [A, B, C, null…]. The positions are
        /// animated afterwards.
        /// </summary>
        public void ReorderHand()
        {
            var idx = cardSorter.FindIndex(cards, null);
            for (var i = idx; i < cards.Length - 1; i++)
            {
                cards[i]        = cards[i + 1];
                cards[i + 1]    = null;
            }
            InvalidateCardPositions(SORT_ANIMATION_DURATION);
        }

		/// <summary>
		/// Forces any drag on gameModel.selectedCard to end: EndDrag places the card, the
		/// neighbours shrink, the fan returns to the ten-card angle, and the selection is cleared.
		/// </summary>
		public void ReleaseSelectedCard()
        {
            var card = gameModel.selectedCard;
			if (card == null) {
				return;
			}
            card.DragEnabled = false;
            EndDrag(card);
            ScaleDownLastIndex();
            TenCardRotation();
            gameModel.selectedCard = null;
        }

        #region Private methods

        /// <summary>
        /// x centres the slots around 0 as index*separation - 5*separation; with separation 1, slot
        /// 0 sits at -5, slot 5 at 0 and slot 10 at 5. y places the slot on a circle of radius
        /// equal to fanCenter's absolute y, with y 0 at x 0. For example, radius 10 and x 6 give
        /// sqrt(100-36) - 10 = -2.
        /// </summary>
        private Vector3 CalculatePosition(int index)
        {
            var x           = index * separation - NORMAL_CARD_COUNT * separation * 0.5f;
            var y           = Mathf.Sqrt(Mathf.Pow(fanCenterPosition.y, 2) - Mathf.Pow(x, 2)) - Mathf.Abs(fanCenterPosition.y);

            return new Vector3(x, y, 0f);
        }

        /// <summary>
        /// The card's z angle is the direction from the fan centre minus 90 degrees, so a point
        /// straight above the centre (90 degrees) gets z 0. y is always Y_ROTATION; the x parameter
        /// lets Drag keep the card's current tilt.
        /// </summary>
        private Vector3 CalculateRotation(Vector3 position, float x = 0f)
        {
            var toPosition      = position - fanCenterPosition;
            var zAngle          = Mathf.Atan2(toPosition.y, toPosition.x) * Mathf.Rad2Deg;
            var rotation        = new Vector3(x, Y_ROTATION, zAngle - 90f);
            return rotation;
        }

        /// <summary>
        /// Turns a local position into a slot: the angle offset from slot 0 is counted in
        /// sliceAngle steps and rounded to the nearest step. For example, slot 0 at 25 degrees, a
        /// step of 5 and an angle of 12 give (25-12)/5 = 2.6, and floor(3.1) = 3. The result is
        /// clamped to 0..10 on the throw turn and to 0..9 otherwise.
        /// </summary>
        private int CalculateIndex(Vector3 position)
        {
            var rot         = CalculateRotation(position);
            var angle       = rot.z;
            var diff        = rotation[0].z - angle;
            var newIndex    = (int)Mathf.Floor(diff / sliceAngle + 0.5f);
            var maxIndex    = gameModel.GameState == FsmState.MY_TURN_THROW ? cards.Length - 1 : cards.Length - 2;
            return Mathf.Clamp(newIndex, 0, maxIndex);
        }

        /// <summary>
        /// Enlarges the two neighbours of a slot. The bounds and null checks skip the ends of the
        /// fan and the gap.
        /// </summary>
        private void IndexScaleUp(int index)
        {
            if (index - 1 > -1 && cards[index - 1] != null)
            {
                cards[index - 1].Scale(Card.SIDE_SCALE, ROTATION_DURATION);
            }
            if (index + 1 < cards.Length && cards[index + 1] != null)
            {
                cards[index + 1].Scale(Card.SIDE_SCALE, ROTATION_DURATION);
            }
        }

        /// <summary>
        /// Reverses IndexScaleUp, returning both neighbours to default scale.
        /// </summary>
        private void IndexScaleDown(int index)
        {
            if (index - 1 > -1 && cards[index - 1] != null)
            {
                cards[index - 1].Scale(Card.DEFAULT_SCALE, ROTATION_DURATION);
            }
            if (index + 1 < cards.Length && cards[index + 1] != null)
            {
                cards[index + 1].Scale(Card.DEFAULT_SCALE, ROTATION_DURATION);
            }
        }

        /// <summary>
        /// Plays only when the set count exceeds the count at the start of the turn and no such
        /// sound has played yet this turn. Random.Range(0, 3) gives 0, 1 or 2, so there is one
        /// chance in three. A miss leaves the flag unset, so a later call in the same turn can try
        /// again. Pile lines play when gameModel.unthrowable is set, and deck lines when
        /// pickedCardFromDeck is set; only set counts of 2 or 3 play anything.
        /// </summary>
        private void PlayMadeSetSounds()
        {
            var setCount = cardSorter.GetSetCount();
            if (setCount > gameModel.audioParamTurnStartSetCount && !gameModel.audioParamWheeSoundPlayedInCurrentTurn)
            {
                var rand = UnityEngine.Random.Range(0, 3);
                if(0 != rand)
                    return;
                
                if (gameModel.unthrowable != null)
                {
                    if (setCount == 2)
                    {
                        audioManager.PlaySfx("Made second set from pile", true);
                        gameModel.audioParamWheeSoundPlayedInCurrentTurn = true;
                    }
                    else if (setCount == 3)
                    {
                        audioManager.PlaySfx("Made third set from pile", true);
                        gameModel.audioParamWheeSoundPlayedInCurrentTurn = true;
                    }
                }
                else if (gameModel.pickedCardFromDeck != null)
                {
                    if (setCount == 2)
                    {
                        audioManager.PlayRandomSfx(new string[]
                            { "Made second set from deck 1", "Made second set from deck 2" });
                        gameModel.audioParamWheeSoundPlayedInCurrentTurn = true;
                    }
                    else if (setCount == 3)
                    {
                        audioManager.PlayRandomSfx(new string[]
                            { "Made third set from deck 1", "Made third set from deck 2" });
                        gameModel.audioParamWheeSoundPlayedInCurrentTurn = true;
                    }
                }
            }
        }

        /// <summary>
        /// True only when all eleven slots are null.
        /// </summary>
        private bool IsEmpty()
        {
            for (int i = 0; i < cards.Length; i++) {
                if (cards[i] != null) {
                    return false;
                }
            }
            return true;
        }

        #endregion

        #region rotation

        /// <summary>
        /// Unity does not start a coroutine on an inactive GameObject, so the call is skipped then.
        /// On the throw turn the fan opens to the eleven-card angle; otherwise it uses the ten-card
        /// angle.
        /// </summary>
        public void RotateAroundCenter()
        {
            if (!gameObject.activeInHierarchy) {
                return;
            }
            if (gameModel.GameState == FsmState.MY_TURN_THROW)
            {
                ElevenCardRotation();
            }
            else
            {
                TenCardRotation();
            }
        }

        /// <summary>
        /// Tilts the parent to -0.6 of a slot step; for example, a sliceAngle of 5 gives -3
        /// degrees. Any running rotation is stopped first, so two coroutines never drive the parent
        /// at once.
        /// </summary>
        public void TenCardRotation()
        {
            if (rotationCoroutine != null) {
                StopCoroutine(rotationCoroutine);
            }
            rotationCoroutine = RotateAroundCenterCoroutine(-sliceAngle * 0.6f);
            StartCoroutine(rotationCoroutine);
        }

        /// <summary>
        /// Returns the parent to z 0, the upright position for eleven cards.
        /// </summary>
        public void ElevenCardRotation()
        {
            if (rotationCoroutine != null) {
                StopCoroutine(rotationCoroutine);
            }
            rotationCoroutine = RotateAroundCenterCoroutine(0f);
            StartCoroutine(rotationCoroutine);
        }

        /// <summary>
        /// Moves the parent's local z from its current value toward the target over
        /// ROTATION_DURATION. LerpAngle clamps t, so a last frame that overshoots lands exactly on
        /// the target, and it turns the shortest way round.
        /// </summary>
        private IEnumerator RotateAroundCenterCoroutine(float angle)
        {
            var elapsedTime = 0f;
            var initialRotation = transform.parent.transform.localEulerAngles;
            while (elapsedTime < ROTATION_DURATION)
            {
                elapsedTime += Time.deltaTime;
                var t = elapsedTime / ROTATION_DURATION;
                var lerpedAngle = Mathf.LerpAngle(initialRotation.z, angle, t);
                transform.parent.transform.localEulerAngles = new Vector3(initialRotation.x, initialRotation.y, lerpedAngle);
                yield return null;
            }
        }

        #endregion

        #region autoSort

        /// <summary>
        /// The cards stay untouchable through both the delay and the sort animation.
        /// </summary>
        private IEnumerator DelayedAutoSort(float delay)
        {
            Disable();
            yield return new UnityEngine.WaitForSeconds(delay);
            AutoSortCards();
            yield return new UnityEngine.WaitForSeconds(0.2f); //Some tricky duration that is equal to autosort animation has been offset.
            Enable();
        }

        #endregion

        #region drag gestures

		/// <summary>
		/// Empties the dragged card's slot, so the array holds exactly one gap, which Drag moves
		/// and EndDrag fills. Highlights are recomputed as if the card were gone; then the dragged
		/// card is shown NORMAL, with the unthrowable card kept dark.
		/// </summary>
		public void BeginDrag(Card card)
		{
            if (gameModel.shouldLogClicks) {
                logger.I( dragDidBegin ? "Drag already begun!" : "Hand drag is beginning.");
            }
			dragDidBegin = true;
            // Remembered so that EndDrag can fall back to this slot and detect whether the index
            // changed.
            dragIndex = cardSorter.FindIndex(cards, card);

            cards[dragIndex] = null;

            lastIndex = dragIndex;
            card.Scale(Card.DRAG_SCALE, ROTATION_DURATION);
            IndexScaleUp(dragIndex);

            cardSorter.CheckForSets(cards);
            SetDeadwoodAndCardHighlights();
            card.Highlight = CardModel.HighlightType.NORMAL;
            if (gameModel.unthrowable == card) {
                card.Darken();
            }
            handCardBeganDraggingSignal.Dispatch();
        }

        /// <summary>
        /// Called on each drag update. The card is first turned to face outward from the fan centre
        /// at its current spot.
        /// </summary>
        public void Drag(Card card)
		{
            if (dragDidBegin == false && gameModel.shouldLogClicks) {
                logger.I("Drag has been called before BeginDrag");
            }
            var ownPosition     = transform.InverseTransformPoint(card.transform.position);

            // rotate card
            var rot             = CalculateRotation(ownPosition, card.transform.localEulerAngles.x);
            card.transform.localEulerAngles = rot;

            // check if card in hand zone
            var threshold       = Threshold;
            var currentPosition = GinCamera.MainCamera.WorldToScreenPoint(card.transform.position);
            // Below Threshold the card is over the hand: it is reparented if needed, and the gap
            // follows it from slot to slot.
            if (currentPosition.y < threshold)
            {
                // check if card is in hand
                if (card.transform.parent != transform) {
                    card.transform.parent = transform;
                }

                // reorder hand
                var newIndex        = CalculateIndex(ownPosition);
                // Neighbour scaling changes only when the card crosses into a different slot.
                var updateScale     = !(newIndex == lastIndex);

                if (updateScale)
                {
                    IndexScaleDown(lastIndex);
                }
                lastIndex = newIndex;

                // check if we hit the slot

                if (cards[newIndex] != null)
                {
                    // update the hand
                    int first;
                    try {
                        first = cardSorter.FindIndex(cards, null);
                    } catch (Exception e) {
                        logger.I(ToString());
                        throw new Exception(e + " Hand Model: " + ToString());
                    }
                    // Moves the gap to newIndex by shifting the cards in between. For example,
                    // with the gap at 2 and newIndex 5, slots 3, 4 and 5 move to 2, 3 and 4, and
                    // slot 5 becomes empty; a gap above newIndex shifts cards right instead.
                    if (newIndex > first)
                    {
                        for (var i = first; i < newIndex; i++)
                        {
                            cards[i] = cards[i + 1];
                            cards[i + 1] = null;
                        }
                    }
                    else
                    {
                        for (var i = first; i > newIndex; i--)
                        {
                            cards[i] = cards[i - 1];
                            cards[i - 1] = null;
                        }
                    }
                    InvalidateCardPositions(SORT_ANIMATION_DURATION);
                }

                if (updateScale)
                {
                    IndexScaleUp(newIndex);
                }
            }
            else
            {
                // Above Threshold, the card is heading toward the pile. The neighbours are reset,
                // and if slot 10 holds a card, the gap is pushed to the last slot so that the
                // cards still in the hand close up.
                IndexScaleDown(lastIndex);
                // if last index have a card,
                // replace slot with empty card
                if (cards[cards.Length - 1] != null)
                {
                    // Becomes true at the first empty slot; from the next slot on, each card
                    // shifts left by one.
                    var stateStroke = false;

                    for (var i = 0; i < cards.Length; i++)
                    {
                        if (stateStroke)
                        {
                            cards[i - 1] = cards[i];
                            cards[i] = null;
                        }
                        if (cards[i] == null)
                        {
                            stateStroke = true;
                        }
                    }

                    InvalidateCardPositions(SORT_ANIMATION_DURATION);
                }
            }
        }

        /// <summary>
        /// The dropped card goes to the slot under it if that slot is empty, otherwise back to
        /// dragIndex, and otherwise to a fallback slot.
        /// </summary>
        public void EndDrag(Card card)
		{
            audioManager.PlaySfx("Sort cards", true);
            card.transform.SetParent(transform);

            // Uses the drop point, not lastIndex.
            var index = CalculateIndex(card.transform.localPosition);

            // The signal fires only for a real drag that ended in a different slot.
            if (dragDidBegin && dragIndex != index)
            {
                cardIndexChangedByDraggingSignal.Dispatch();
            }

            card.Scale(Card.DEFAULT_SCALE, ROTATION_DURATION);
            IndexScaleDown(lastIndex);

            card.Highlight = CardModel.HighlightType.DARK;
            if (cards[index] == null)
            {
                cards[index] = card;
                card.Move(position[index], ROTATION_DURATION);
                card.Rotate(rotation[index], ROTATION_DURATION);
            }
            else if (cards[dragIndex] == null)
            {
                cards[dragIndex] = card;
                card.Move(position[dragIndex], ROTATION_DURATION);
                card.Rotate(rotation[dragIndex], ROTATION_DURATION);
            }
            else
            {
                //This code is not supposed to be executed ever. But it is proved that is erroneously works.
                int candidatePosition;
                // Fallback: the card's existing slot if it is already present, which is reported
                // to Crashlytics, or else the first empty slot.
                if (ContainsCard(card)) {
                    candidatePosition = cardSorter.FindIndex(cards, card);
                    Crashlytics.RecordCustomException("EndDrag", "Hand supposed to have 1 empty slot, it was full", string.Empty);
                } else {
                    candidatePosition = cardSorter.FindIndex(cards, null);
                }
                cards[candidatePosition] = card;
                card.Move(position[candidatePosition], ROTATION_DURATION);
                card.Rotate(rotation[candidatePosition], ROTATION_DURATION);
            }

            // Moves every card whose position differs from its slot, applying the same slot-based
            // z layering, over ROTATION_DURATION.
            for (var i = 0; i < cards.Length; i++)
            {
                var c = cards[i];
                if (c == null) {
                    continue;
                }

                if (!c.transform.position.Equals(position[i])) {
                    c.transform.localPosition = new Vector3(c.transform.localPosition.x, c.transform.localPosition.y, i * -0.001f);
                    c.Move(position[i], ROTATION_DURATION);
                }
            }

            // After a pick with the auto sort setting on, the pick flag is cleared and an auto
            // sort runs 0.4 seconds later. Otherwise sets and highlights are recomputed at once.
            if (settingsModel.AutoSortOn && didPickCard) {
                //If autosort option on and card being released is dragged from deck
                didPickCard = false;
                StartCoroutine(DelayedAutoSort(0.4f));
            } else {
                cardSorter.CheckForSets(cards);
                SetDeadwoodAndCardHighlights();
            }

            card.SetShadowOffset(SHADOW_OFFSET);
			dragDidBegin = false;
        }

        #endregion

        /// <summary>
        /// Writes one entry per slot, the raw index or NULL, each followed by a space, such as "12
        /// 40 NULL …". Drag's exception message includes it.
        /// </summary>
        public override string ToString()
        {
            sb.Length = 0;

            for (var i = 0; i < MAX_CARD_SIZE; i++) {
                var card = cards[i];
                if (card == null) {
                    sb.Append("NULL");
                } else {
                    sb.Append(card.RawIndex);
                }
                sb.Append(" ");
            }

            return sb.ToString();
        }
    }
}
