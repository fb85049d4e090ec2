using net.fendenor.ginrummy;
using net.fendenor.ginrummy.game;
using net.fendenor.ginrummy.util;
using net.fendenor.ginrummy.util.statemachine;
using net.fendenor.gaminglib.audio;
using net.fendenor.gaminglib.bezier;
using net.fendenor.gaminglib.logger;
using net.fendenor.gaminglib.util;
using strange.extensions.mediation.impl;
using System;
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using Notification = net.fendenor.ginrummy.Notification;

namespace net.fendenor.ginrummy.game
{

    public class Deck: View, ICardListener, IPointerDownHandler
    {
        #region Constants

        /// <summary>
        /// Deal timings in seconds. One animated deal round waits twice DEAL_WAIT_DURATION, so ten
        /// rounds take about 5 s before the 0.5 s pile flight.
        /// </summary>
        private const float DEAL_FLY_DURATION = 0.5f;
        private const float DEAL_FLIP_DURATION = 0.2f;
        private const float DEAL_ADD_DURATION = 0.2f;
        private const float DEAL_WAIT_DURATION = 0.25f;
        private const float CARD_WAIT_DURATION = 0.25f;
        private const float DEAL_PILE_DURATION = 0.5f;

        #endregion

        #region Injects

        [Inject]
        public GameModel gameModel { get; set; }

        [Inject]
        public IPeakLogger logger { get; set; }

        [Inject]
        public IAudioManager audioManager { get; set; }

        [Inject]
        public INotificationManager notificationManager { get; set; }

        [Inject]
        public ICoroutineRunner coroutineRunner { get; set; }

        [Inject]
        public IUserInput userInput { get; set; }

        [Inject]
        public IPopupManager popupManager { get; set; }

        #endregion

        public GameObject cardGameObject;
        public GameObject dummyCard;
        public GameObject[] dummyCards;

        /// <summary>
        /// Hand object that is associated to current player.
        /// </summary>
        public Hand hand;
        public Pile pile;
        public TextMeshPro stackCount;
        public AnimationCurve bounceRotation;
        public AnimationCurve bounceCurve;
        public AnimationCurve throwInterpolation;
        public BezierSpline autoPlayPath;

        /// <summary>
        /// Duration of bounce animation.
        /// </summary>
        public float bounceDuration;

        /// <summary>
        /// Maximum absolute deviation in x and y direction when dealing.
        /// </summary>
        public float maxPositionDeviation;
        /// <summary>
        /// Maximum absolute deviation in z direction when dealing.
        /// </summary>
        public float maxRotationDeviation;

        /// <summary>
        /// Set at the start of DealingCoroutine and cleared when it finishes or when StopDealing
        /// cancels it.
        /// </summary>
        public bool IsDealing { get; set; }

        /// <summary>
        /// Rests pooled cards just in front of the visible dummy stack. With three dummies active,
        /// z is -3 * Card.THICKNESS, and it moves back towards 0 as dummies are hidden.
        /// </summary>
        private Vector3 topCardLocalPosition
        {
            get
            {
                int activeDummyCardCount = 0;
                for (int i = 0; i < dummyCards.Length; ++i)
                {
                    if (dummyCards[i].activeSelf)
                        ++activeDummyCardCount;
                }
                float z = -Card.THICKNESS * activeDummyCardCount;
                return new Vector3(0, 0, z);
            }
        }

        /// <summary>
        /// Every card this deck ever created, kept so Reset can gather them all back regardless of
        /// where they ended up.
        /// </summary>
        List<Card> originalDeck;
        /// <summary>
        /// Pool of cards still in the deck. The back (Last) is the top card that PickCard deals,
        /// and Recycle adds to the front.
        /// </summary>
        LinkedList<Card> currentDeck;
        readonly Vector3 DeckRotation = new Vector3(0, 180, 0);
        IEnumerator dealingCoroutine;
        /// <summary>
        /// Rest poses of the dummy cards, captured in Awake. Reset restores them, and the bounce
        /// animation offsets from them.
        /// </summary>
        Vector3[] dummyPositions;
        Vector3[] dummyPositionDevs;
        Vector3[] dummyRotations;
        Vector3[] dummyRotationDevs;
        /// <summary>
        /// Per-dummy scale for the bounce offset, filled by GetRandomRatio at the start of each
        /// bounce.
        /// </summary>
        float[] dummyRatios;
        /// <summary>
        /// Lets Reset do nothing until the pools and arrays built in Awake exist.
        /// </summary>
        bool awakeIsCalled = false;

        protected override void Awake()
        {
            base.Awake();
            // Builds a pool of 18 cards (9 * 2).
            int totalCardCount = 9 * 2;

            originalDeck = new List<Card>(totalCardCount);
            currentDeck = new LinkedList<Card>();
            for (int i = 0; i < totalCardCount; ++i)
            {
                GameObject CardObject = Instantiate(cardGameObject, transform.position, transform.rotation);
                Card card = CardObject.GetComponent<Card>();
                // Cards are instantiated at runtime, so the services injected into the deck are
                // copied onto each card by hand.
                card.coroutineRunner = coroutineRunner;
                card.gameModel = gameModel;
                card.userInput = userInput;
                card.popupManager = popupManager;
                originalDeck.Add(card);
                // Recycle parents the card, positions it and deactivates it, then adds it to
                // currentDeck. So the pool starts full and hidden.
                Recycle(card);
            }
            Card.Clickable = false; // disable cards's clicks until completed dealing
            IsDealing = false;
            dummyPositions = new Vector3[dummyCards.Length];
            dummyRotations = new Vector3[dummyCards.Length];
            // Done after the card loop. Recycle only reads dummyCards' active state, not these
            // arrays.
            for (int i = 0; i < dummyCards.Length; ++i)
            {
                dummyPositions[i] = dummyCards[i].transform.localPosition;
                dummyRotations[i] = dummyCards[i].transform.localEulerAngles;
            }
            dummyPositionDevs = new Vector3[dummyCards.Length];
            dummyRotationDevs = new Vector3[dummyCards.Length];
            dummyRatios = new float[dummyCards.Length];
            awakeIsCalled = true;
        }

        /// <summary>
        /// Shows the remaining count and hides at most one more dummy card through
        /// ManageDummyCardVisibility. Only a count of 0 changes the label renderer, so it has to be
        /// re-enabled elsewhere, for example by SetVisibility.
        /// </summary>
        public void UpdateStackCount(int count)
        {
            if (count == 0)
            {
                stackCount.GetComponent<Renderer>().enabled = false;
            }
            stackCount.text = count.ToString();
            ManageDummyCardVisibility();
        }

        /// <summary>
        /// The child renderers include the dummy cards and any pooled cards still parented here,
        /// along with the label.
        /// </summary>
        public void SetVisibility(bool visible)
        {
            stackCount.GetComponent<Renderer>().enabled = visible;
            Renderer[] renderers = GetComponentsInChildren<Renderer>();
            for (int i = 0; i < renderers.Length; ++i)
            {
                renderers[i].enabled = visible;
            }
        }

        /// <summary>
        /// Starts dealing animation and disables interactable cards coroutine.
        /// </summary>
        public void StartDealing(Action onComplete = null, bool animate = true)
        {
            // Blocks card clicks for the whole deal. DealingCoroutine sets Card.Clickable back to
            // true only when it completes.
            Card.Clickable = false;
            dealingCoroutine = DealingCoroutine(onComplete, animate);
            StartCoroutine(dealingCoroutine);
        }

        public void StopDealing()
        {
            // Keeping the enumerator lets StopDealing stop this exact coroutine. Stopping it skips
            // onComplete and leaves Card.Clickable false.
            if (dealingCoroutine != null)
            {
                StopCoroutine(dealingCoroutine);
                dealingCoroutine = null;
                IsDealing = false;
            }
        }

        /// <summary>
        /// Returns a card to the pool in its resting state: parented here, face-down at the deck
        /// rotation with its own angle deviation, default scale, normal highlight, inactive and
        /// touchable again.
        /// </summary>
        public void Recycle(Card card)
        {
            card.StopAllAnimations();
            card
                .transform
                .parent = transform;
            card
                .transform
                .localPosition = topCardLocalPosition;
            card
                .transform
                .localEulerAngles = new Vector3(DeckRotation.x, DeckRotation.y, card.angleDeviation);
            card
                .transform
                .localScale = Card.DefaultScale;
            card.Highlight = CardModel.HighlightType.NORMAL;
            card
              .gameObject
              .SetActive(false);
            card.Touchable = true;
            card.shadowGameObject.transform.localPosition = Vector3.zero;
            card.shadowGameObject.transform.localScale = new Vector3(100f, 100f, 100f);
            card.InstanceClickable = true;
            // Added at the front, so a recycled card is dealt by PickCard only after every card
            // already in the pool. The name number is the pool size after insertion.
            currentDeck.AddFirst(card);
            card.gameObject.name = "Card #" + currentDeck.Count;
        }

        private void SetBoxColliderEnabled(bool val)
        {
            GetComponent<BoxCollider>().enabled = val;
        }

        public void Disable()
        {
            SetBoxColliderEnabled(true);
        }

        public void Enable()
        {
            SetBoxColliderEnabled(false);
        }

        /// <summary>
        /// Acts on the top card (currentDeck.Last) and throws if the pool is empty.
        /// </summary>
        public void Darken(bool darken)
        {
            if (darken)
                currentDeck.Last.Value.Darken();
            else
                currentDeck.Last.Value.Highlight = CardModel.HighlightType.NORMAL;
        }

        /// <summary>
        /// Gathers all cards back, whatever state they are in, and rebuilds the pool from
        /// originalDeck. Because each card goes to the front, originalDeck[0] ends up as Last, the
        /// first card dealt.
        /// </summary>
        public void Reset()
        {
            if (!awakeIsCalled)
                return;

            currentDeck.Clear();
            foreach (Card card in originalDeck)
            {
                Recycle(card);
            }

            // Makes every dummy visible again and snaps it back to its rest pose, undoing
            // ManageDummyCardVisibility and any bounce offsets.
            for (int i = 0; i < dummyCards.Length; ++i)
            {
                dummyCards[i].SetActive(true);
                dummyCards[i].transform.localPosition = dummyPositions[i];
                dummyCards[i].transform.localEulerAngles = dummyRotations[i];
            }
        }

        /// <summary>
        /// Hides the label and the real top card so that only the dummy cards move during the
        /// bounce.
        /// </summary>
        public void Bounce()
        {
            stackCount.GetComponent<Renderer>().enabled = false;
            currentDeck.Last.Value.gameObject.SetActive(false);
            StartCoroutine(BounceCoroutine());
        }

        IEnumerator BounceCoroutine()
        {
            // Fresh random offsets are drawn each bounce, while the ratios depend only on the
            // index.
            for (int i = 0; i < dummyPositions.Length; ++i)
            {
                dummyRatios[i] = GetRandomRatio(i);
                dummyPositionDevs[i] = GetRandomPositionDeviation();
                dummyRotationDevs[i] = GetRandomRotation();
            }

            PeakCoroutine bounce = new PeakCoroutine(delegate (float t)
            {
                Vector3 deviation = new Vector3(0, 0, -bounceCurve.Evaluate(t));
                float rateDependency = bounceRotation.Evaluate(t);
                for (int i = 0; i < dummyPositions.Length; ++i)
                {
                    // The deviation accumulates across the loop, so dummy i moves by the sum of
                    // the offsets of dummies 0..i. Scaling by the ratio then damps the deeper
                    // cards.
                    deviation += dummyPositionDevs[i] * rateDependency;
                    dummyCards[i].transform.localPosition = dummyPositions[i] + deviation * dummyRatios[i];
                    dummyCards[i].transform.localEulerAngles = dummyRotations[i] + dummyRotationDevs[i] * rateDependency;
                }
            });

            yield return ViewUtil.BaseCoroutine(bounce, bounceDuration);
        }

        Vector3 GetRandomPositionDeviation()
        {
            float x = UnityEngine.Random.Range(-maxPositionDeviation, maxPositionDeviation);
            // The y range is lopsided. With maxPositionDeviation 0.2, x falls in [-0.2, 0.2] but y
            // falls in [-0.1, 0.2].
            float y = UnityEngine.Random.Range(-maxPositionDeviation * 0.5f, maxPositionDeviation);
            return new Vector3(x, y, 0);
        }

        /// <summary>
        /// Not random: it falls off linearly with the index. With four dummies this gives 1.0,
        /// 0.75, 0.5 and 0.25.
        /// </summary>
        float GetRandomRatio(int i)
        {
            float reversedIndex = 1.0f - ((float)i / (float)dummyCards.Length);
            return reversedIndex;
        }

        Vector3 GetRandomRotation()
        {
            float z = UnityEngine.Random.Range(-maxRotationDeviation, maxRotationDeviation);
            return new Vector3(0, 0, z);
        }

        IEnumerator DealingCoroutine(Action onComplete, bool animate = true)
        {
            IsDealing = true;
            for (int i = 0; i < 10; ++i)
            {
                // Checked on every round, so the deal stops early, without running the completion
                // block, if the model goes away between yields.
                if (gameModel == null)
                    yield break;
                // Reading userHand[i] for i up to 9 requires the model's hand to hold at least ten
                // entries.
                Card card = PickCard(gameModel.userHand[i]);
                card.gameObject.SetActive(true);
                stackCount.gameObject.SetActive(true);
                if (!animate)
                {
                    card.DealToSelf(GetDealDestination(i), 0f, 0f, 0f);
                }
                else
                {
                    // When animating, the label is hidden while cards are in flight and shown
                    // again by DealToPile at the end.
                    stackCount.gameObject.SetActive(false);
                    audioManager.PlaySfx("Deal card");
                    card.DealToSelf(GetDealDestination(i), DEAL_FLY_DURATION, DEAL_FLIP_DURATION, DEAL_ADD_DURATION);
                    yield return new WaitForSeconds(DEAL_WAIT_DURATION);
                    audioManager.PlaySfx("Deal card");
                    OpponentPick(DEAL_FLY_DURATION);
                    yield return new WaitForSeconds(DEAL_WAIT_DURATION);
                }
            }
            {
                // Runs the pile flight as a nested coroutine, so the completion block waits for it
                // when animating.
                if (animate)
                    yield return StartCoroutine(DealToPile());
                else
                    DealToPileImmediate();
                // The card under the one just dealt to the pile becomes the visible top of the
                // stack.
                currentDeck.Last.Value.gameObject.SetActive(true);
                Card.Clickable = true;
                IsDealing = false;
                dealingCoroutine = null;
                if (onComplete != null)
                {
                    onComplete();
                    onComplete = null;
                }
            }
        }
        /// <summary>
        /// Moves one card from the deck into the user's hand. When animating, it flies along
        /// autoPlayPath from the deck to the target slot before hand.AddCard takes over. The method
        /// stops at once if the model has no deck.
        /// </summary>
        public IEnumerator AutoDealToHand(int topCard, bool animate = true)
        {
            if (gameModel.deck == null)
                yield break;
            Card card = PickCard(topCard);
            if (animate)
            {
                int index;
                // The target is normally the hand's empty slot. If the hand already holds this
                // card, the exception is recorded through Crashlytics and that card's own slot is
                // used.
                if (hand.ContainsCard(card))
                {
                    Fabric.Crashlytics.Crashlytics.RecordCustomException("AutoDealHand", "Hand supposed to have 1 empty slot, it was full", string.Empty);
                    index = hand.FindIndex(card);
                }
                else
                {
                    index = hand.FindIndex(null);
                }
                {
                    Quaternion initialRotation = card.transform.rotation;
                    Quaternion finalRotation = Quaternion.Euler(hand.rotation[index]);
                    // Control point 0 is set at the slot and point 3 at the deck. That is why the
                    // loop samples GetPoint(1 - t): t = 0 starts at the deck and t = 1 reaches the
                    // slot.
                    autoPlayPath.SetControlPoint(0, autoPlayPath.transform.InverseTransformPoint(hand.transform.TransformPoint(hand.position[index])));
                    autoPlayPath.SetControlPoint(3, autoPlayPath.transform.InverseTransformPoint(transform.position));
                    float duration = DEAL_FLY_DURATION;
                    float elapsedTime = 0;
                    while (elapsedTime < duration)
                    {
                        elapsedTime += Time.deltaTime;
                        float t = throwInterpolation.Evaluate(elapsedTime / duration);
                        // throwInterpolation reshapes the timing, and the same t drives the
                        // rotation lerp towards the slot rotation.
                        Vector3 position = autoPlayPath.GetPoint(1 - t);
                        card.transform.position = position;
                        card.transform.rotation = Quaternion.Lerp(initialRotation, finalRotation, t);
                        yield return null;
                    }
                }
                hand.AddCard(card, 0.1f);
            }
            else
            {
                card.transform.position = transform.position;
                hand.AddCard(card, 0f);
            }
            hand.RotateAroundCenter();
        }

        /// <summary>
        /// The non-animated counterpart of DealToPile. It places discardedCards[0] on the pile in
        /// one step.
        /// </summary>
        public void DealToPileImmediate()
        {
            Card card = PickCard(gameModel.deck.discardedCards[0]);
            card.Highlight = CardModel.HighlightType.NORMAL;
            stackCount.gameObject.SetActive(true);
            pile.AddCard(card, false, 0, false);
        }

        /// <summary>
        /// Flies discardedCards[0] from the top of the deck to the pile over DEAL_PILE_DURATION,
        /// turning it through 180 degrees on y so it lands face up.
        /// </summary>
        IEnumerator DealToPile(Action callback = null)
        {
            audioManager.PlaySfx("Card face up");
            Card card = PickCard(gameModel.deck.discardedCards[0]);
            card.Highlight = CardModel.HighlightType.NORMAL;

            float elapsedTime = 0, duration = DEAL_PILE_DURATION;
            Vector3 initialRotation = card.transform.localEulerAngles;
            Vector3 p1 = card.transform.position;
            Vector3 p3 = pile.transform.position;
            // Quadratic Bezier control point: halfway along x, 1 unit above the start, at the
            // pile's depth, which gives an arc.
            Vector3 p2 = new Vector3((p1.x + p3.x) * 0.5f, p1.y + 1f, p3.z);

            while (elapsedTime < duration)
            {
                elapsedTime += Time.deltaTime;
                float t = elapsedTime / duration;
                card.transform.position = Bezier.GetPoint(t, p1, p2, p3);
                card.transform.Rotate(0, t * 180, 0);
                // LerpAngle from y to y + 180 flips the card, and writing the local angles sets
                // the final rotation for the frame.
                float yAngle = Mathf.LerpAngle(initialRotation.y, initialRotation.y + 180, t);
                card.transform.localEulerAngles = new Vector3(initialRotation.x, yAngle, initialRotation.z);
                yield return null;
            }
            stackCount.gameObject.SetActive(true);
            pile.AddCard(card, false, 0, true);
        }

        /// <summary>
        /// Returns a world position: a fixed offset from the parent's position, chosen by deal
        /// index. Indices 0-2, 4-5, 6-8 and 9-10 share spots, so those cards stack. An index
        /// outside 0-10 leaves the offset at zero.
        /// </summary>
        Vector3 GetDealDestination(int i)
        {
            Vector3 destination = Vector3.zero;
            switch (i)
            {
                case 0:
                case 1:
                case 2:
                    {
                        destination = new Vector3(-0.5f, 13.75f, -18.6f);
                        break;
                    }
                case 3:
                    {
                        destination = new Vector3(0.25f, 13.75f, -18.6f);
                        break;
                    }
                case 4:
                case 5:
                    {
                        destination = new Vector3(1.1f, 13.75f, -18.6f);
                        break;
                    }
                case 6:
                case 7:
                case 8:
                    {
                        destination = new Vector3(2.67f, 13.75f, -18.6f);
                        break;
                    }
                case 9:
                case 10:
                    {
                        destination = new Vector3(3.38f, 13.75f, -18.6f);
                        break;
                    }
            }
            return transform.parent.position + destination;
        }

        /// <summary>
        /// Builds a card with the default scale and adds it to originalDeck only. It does not copy
        /// services onto the card or add it to currentDeck, unlike the cards created in Awake.
        /// </summary>
        void CreateCard()
        {
            GameObject CardObject = Instantiate(cardGameObject, transform.position, transform.rotation);
            Card card = CardObject.GetComponent<Card>();
            CardObject.transform.localScale = Card.DefaultScale;
            originalDeck.Add(card);
        }

        /// <summary>
        /// Takes the top card (Last) from the pool, gives it its face from rawIndex, and reveals
        /// the next card as the new top. When the model's stackCount is 1, that next card is left
        /// hidden.
        /// </summary>
        public Card PickCard(int rawIndex)
        {
            // Throws if the pool is empty. The check starts only after this line.
            var card = currentDeck.Last.Value;
            currentDeck.RemoveLast();
            card.Initialize(rawIndex);
            card.Highlight = CardModel.HighlightType.NORMAL;
            // When the pick empties the pool, Last is null and the access throws. The catch logs
            // the pool count and table state instead of failing, and the picked card is still
            // returned.
            try
            {
                Card topCard = currentDeck.Last.Value.gameObject.GetComponent<Card>();
                if (gameModel.deck.stackCount != 1)
                {
                    topCard.gameObject.SetActive(true);
                }
            }
            catch (Exception ex)
            {
                logger.E($"\nCurrentDeck Count : {currentDeck.Count}" +
                    $"\nTurnId : {gameModel.turnInfo.turnId}" +
                    $"\nTableState : {gameModel.TableInfo.tableState}", ex);
            }

            return card;
        }

        /// <summary>
        /// Animates top card to opponent hand.
        /// </summary>
        public void OpponentPick(float duration = 1.0f, Action callback = null, bool animate = true)
        {
            StartCoroutine(DealToOpponentCoroutine(duration, callback, animate));
        }

        /// <summary>
        /// Takes the card from the front of the pool, the opposite end from PickCard, gives it the
        /// opponent's face, and makes it untouchable before the coroutine moves it to the pile.
        /// </summary>
        public void OpponentThrow(int rawIndex, bool animate = true, Action callback = null)
        {
            var card = currentDeck.First.Value;
            card.Touchable = false;
            currentDeck.RemoveFirst();
            card.Initialize(rawIndex);
            card.Highlight = CardModel.HighlightType.NORMAL;
            audioManager.PlaySfx("Opponent throw card");
            StartCoroutine(OpponentThrowCoroutine(card, animate, callback));
        }

        /// <summary>
        /// Like OpponentThrow, taking the front card, but activates it here and hands the knock
        /// animation and the callback to the card itself.
        /// </summary>
        public void OpponentKnock(int rawIndex, Action callback, bool animate = true)
        {
            audioManager.PlaySfx("Final throw card");
            var card = currentDeck.First.Value;
            currentDeck.RemoveFirst();
            card.gameObject.SetActive(true);
            card.Initialize(rawIndex);
            card.Highlight = CardModel.HighlightType.NORMAL;
            card.KnockForOpponent(callback, animate);
        }

        /// <summary>
        /// Without animation the callback runs at once. With animation it runs after the flight,
        /// from the completion delegate, so when dummyCard is null the callback is not invoked.
        /// </summary>
        IEnumerator DealToOpponentCoroutine(float duration, Action callback, bool animate = true)
        {
            if (!animate)
            {
                callback?.Invoke();
                yield break;
            }
            if (dummyCard != null)
            {
                dummyCard.SetActive(true);
                Vector3 aboveTopCard = new Vector3(0, 0, -0.175f);
                Vector3 initialPosition = transform.TransformPoint(aboveTopCard);
                Vector3 initialRotation = dummyCard.transform.eulerAngles;
                Vector3 targetPosition = transform.parent.GetComponent<GameScreenView>().OpponentPosition;
                PeakCoroutine deal = new PeakCoroutine(delegate (float t)
                {
                    dummyCard.transform.position = Vector3.Lerp(initialPosition, targetPosition, t);
                    dummyCard.transform.eulerAngles = new Vector3(initialRotation.x, initialRotation.y, initialRotation.z + Mathf.Lerp(0f, 180f, t));
                });
                yield return ViewUtil.BaseCoroutine(deal, animate ? duration : 0f, null,
                    delegate
                    {
                        dummyCard.SetActive(false);
                        callback?.Invoke();
                    });
            }
        }

        /// <summary>
        /// Hides one dummy per call, indexed by how far the stack is below dummyCards.Length + 1.
        /// With four dummies the threshold is 5: a stackCount of 5 hides dummyCards[0], 2 hides
        /// [3], and 1 gives offset 4 and returns.
        /// </summary>
        void ManageDummyCardVisibility()
        {
            int numberOfCardsWhenSingleCardHasLeft = dummyCards.Length + 1; // +1 because after dealing and picking top, we have 1 dummy card visible.
            if (gameModel.deck.stackCount <= numberOfCardsWhenSingleCardHasLeft)
            {
                // The dummies run out in order only if this is called at every count, since each
                // call deactivates a single index.
                int offset = numberOfCardsWhenSingleCardHasLeft - gameModel.deck.stackCount;
                if (offset >= dummyCards.Length)
                    return;
                dummyCards[offset].SetActive(false);
            }
        }

        /// <summary>
        /// After a random 0.25 to 1 s pause when animating, the card appears at the opponent's
        /// position, rotated 180 degrees on z relative to the pile, and pile.AddCard moves it
        /// there.
        /// </summary>
        IEnumerator OpponentThrowCoroutine(Card card, bool animate = true, Action callback = null)
        {
            if (animate)
                yield return new WaitForSeconds(UnityEngine.Random.Range(0.25f, 1.0f));
            card.gameObject.SetActive(true);
            Vector3 initialPosition = transform.parent.GetComponent<GameScreenView>().OpponentPosition;
            Vector3 initialRotation = new Vector3(pile.transform.eulerAngles.x, pile.transform.eulerAngles.y, pile.transform.eulerAngles.z + 180);
            card.transform.position = initialPosition;
            card.transform.eulerAngles = initialRotation;
            pile.AddCard(card, false, 0.8f, animate);
            dummyCard.SetActive(false);
            callback?.Invoke();
        }

        #region Interactions

        /// <summary>
        /// Tapping the stack only gives feedback. MY_TURN_THROW means a card was already picked,
        /// and other in-game states apart from MY_TURN_PICK and MY_TURN_PASS mean it is not the
        /// user's turn. The pick itself goes through BeginDrag.
        /// </summary>
        public void OnPointerDown(PointerEventData eventData)
        {
            var state = gameModel.GameState;
            if (state == FsmState.MY_TURN_THROW)
            {
                notificationManager.ShowNotification("You already picked a card.", Notification.defaultTimeout, Notification.NotificationId.AlreadyPicked);
            }
            else if (gameModel.IsGameInProgress() && state != FsmState.MY_TURN_PICK && state != FsmState.MY_TURN_PASS)
            {
                notificationManager.ShowNotification("It is not your turn.", Notification.defaultTimeout, Notification.NotificationId.NotYourTurn);
            }
        }

        /// <summary>
        /// The sound plays before the state check, so it is heard even when the pick is refused.
        /// </summary>
        public void BeginDrag(Card card)
        {
            audioManager.PlaySfx("Pick from deck");
            if (gameModel.GameState != FsmState.MY_TURN_PICK)
            {
                logger.I("(Deck) Already picked a card.");
                return;
            }
            logger.I("Pick from deck.");
            // Removes the model's top card from the pool, then passes the dragged card to the
            // hand.
            PickCard(gameModel.deck.topCard);
            hand.PickCard(card);
        }

        public void Drag(Card card)
        {

        }

        public void EndDrag(Card card)
        {

        }
        #endregion
    }
}
