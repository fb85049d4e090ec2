/*
 * Animates the showdown of a finished hand: each player's melded groups, deadwood and layoffs
 * slide into rows of this panel, with sounds, feedback texts and a layoff notification. Initialize
 * must run first, because it stores both players' UserMeldData, the winner and the finish type,
 * and derives the per-card move time. GetMeldChain, GetDeadwoodChain and GetLayoffChain each
 * return a CoroutineChain for the caller to run. All three share one layout: cards are centred in
 * a row, spaced by GetSeparation or GetMeldSeparation, and meld groups are pushed apart by
 * groupSpacing. Setting interrupted freezes card moves, and SkipAnimations zeroes the timings of
 * moves that start afterwards.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using net.fendenor.ginrummy.game;
using net.fendenor.ginrummy.util;
using net.fendenor.gaminglib.audio;
using net.fendenor.gaminglib.util;
using strange.extensions.mediation.impl;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace net.fendenor.ginrummy.meld
{
    public class MeldPanel : View
    {
        private const float Z_INDEX = -20f;
        private const float Y_ROTATION = -5f;
        private const float LAYOFF_DELAY = 0.5f;
        private const float CARD_SCALE = 80f;
        private const float SCALE_COEFFICIENT = 100f;
        private const float LAYOFF_Z_OFFSET = -50f;
        private const string UNDERCUT = "UNDERCUT";
        private const string GIN = "GIN";

        public RectTransform opponentDeadwood;
        public RectTransform opponentMeld;
        public RectTransform layoff;
        public RectTransform layoffHeader;
        public RectTransform playerDeadwood;
        public RectTransform playerMeld;

        public FeedbackText deadwoodText;
        public FeedbackText layoffText;
        public List<FeedbackText> meldTexts;

        public Image[] borders;
        public float padding;
        public float groupSpacing;
        public float maxSeparation;
        public AnimationCurve layoffMove;
        public AnimationCurve layoffInterpolation;
        public GameObject layoffNotification;

        /// <summary>
        /// When true, the move callbacks stop writing transforms, but their coroutines still run
        /// for their full duration.
        /// </summary>
        public bool interrupted = false;
        [Inject] public ICoroutineRunner coroutineRunner { get; set; }
        [Inject] public IAudioManager audioManager { get; set; }

        private UserMeldData player;
        private UserMeldData opponent;
        /// <summary>
        /// Seconds per card move, set in Initialize. moveDelay below is half of this because
        /// LAYOFF_DELAY is 0.5.
        /// </summary>
        private float moveDuration;
        private float moveDelay;
        private UserType winner;
        private string finishType;

        public bool shouldShowNotification { get; private set; }

        /// <summary>
        /// Orders attached cards by rank, derived from the raw card index. RearrangeAttachOrder
        /// uses this and the descending version below.
        /// </summary>
        private Comparison<AttachedCard> ascendingComparison = delegate (AttachedCard x, AttachedCard y)
        {
            int first = (int)CardModel.IndexToRank(x.rawIndex);
            int second = (int)CardModel.IndexToRank(y.rawIndex);
            return first - second;
        };

        private Comparison<AttachedCard> descendingComparison = delegate (AttachedCard x, AttachedCard y)
        {
            int first = (int)CardModel.IndexToRank(x.rawIndex);
            int second = (int)CardModel.IndexToRank(y.rawIndex);
            return second - first;
        };

        public void Initialize(UserMeldData player, UserMeldData opponent, float totalDuration, UserType winner, string finishType)
        {
            this.player = player;
            this.opponent = opponent;
            interrupted = false;
            this.winner = winner;
            this.finishType = finishType;

            // Each removed card counts three times and every other card once, so the divisor is 20
            // + 2 × removed and is never zero for non-negative counts. Example: totalDuration 12
            // with 2 removed cards gives 12 / (6 + 18), so moveDuration is 0.5 and moveDelay is
            // 0.25.
            int removed = player.removedCards.Length + opponent.removedCards.Length;
            int unmatched = 20 - removed;
            moveDuration = totalDuration / (removed * 3 + unmatched);
            moveDelay = moveDuration * LAYOFF_DELAY;
            // The notification is wanted only when the opponent went gin and the player holds a
            // card that fits one of the opponent's melds.
            shouldShowNotification = winner == UserType.OPPONENT && finishType == GIN && PlayerHasLayoff();
        }

        /// <summary>
        /// Checks every unmatched player card against every opponent meld and stops at the first
        /// fit. For a group, the card must share the rank of the group's first card. For a run, it
        /// must share the suit and be one rank below the run's first card or one above its last
        /// card.
        /// </summary>
        private bool PlayerHasLayoff()
        {
            for (int i = 0; i < player.leftCards.Length; i++)
            {
                Card card = player.leftCards[i];
                for (int j = 0; j < opponent.validPiles.Length; j++)
                {
                    MeldGroup meld = opponent.validPiles[j];
                    if (meld.type == Set.Type.GROUP)
                    {
                        if (card.Rank == meld.groupCards[0].Rank)
                        {
                            return true;
                        }
                    }
                    else if (meld.type == Set.Type.RUN)
                    {
                        bool cardIsNextOfMeld = card.Suit == meld.groupCards[0].Suit && card.Rank + 1 == meld.groupCards[0].Rank;
                        bool cardIsPrevOfMeld = card.Suit == meld.groupCards[meld.groupCards.Length - 1].Suit && card.Rank - 1 == meld.groupCards[meld.groupCards.Length - 1].Rank;
                        if (cardIsNextOfMeld || cardIsPrevOfMeld)
                        {
                            return true;
                        }
                    }
                }
            }
            return false;
        }

        public void FadeIn(float duration)
        {
            StartCoroutine(FadeInCoroutine(duration));
        }

        /// <summary>
        /// Only affects work that starts later. MoveCard, LayoffMove and Delay read these fields
        /// when they run, but waits already fixed in a chain keep the value they were built with,
        /// such as the closing delay of GetDeadwoodChain.
        /// </summary>
        public void SkipAnimations()
        {
            moveDuration = 0;
            moveDelay = 0;
        }

        public void ShowNotification()
        {
            layoffNotification.SetActive(true);
            // Scales up over one second from the zero scale that Reset leaves it at.
            StartCoroutine(ViewUtil.ScaleCoroutine(layoffNotification, Vector3.one, 1f));
        }

        public void Reset()
        {
            layoffNotification.transform.localScale = Vector3.zero;
            layoffNotification.SetActive(false);
            layoffText.Reset();
            deadwoodText.Reset();
            foreach (FeedbackText meldText in meldTexts)
            {
                meldText.Reset();
            }
        }

        /// <summary>
        /// Texts fade to full opacity, while the panel and the borders stop at 0.75 alpha. The
        /// child texts are collected once at the start, so texts added during the fade are not
        /// touched.
        /// </summary>
        public IEnumerator FadeInCoroutine(float duration, AnimationCurve interpolation = null, Action fallback = null)
        {
            TextMeshProUGUI[] childrenTexts = GetComponentsInChildren<TextMeshProUGUI>();
            Image panel = GetComponent<Image>();
            PeakCoroutine fade = new PeakCoroutine(delegate (float t)
            {
                float textAlpha = Mathf.Lerp(0f, 1f, t);
                float panelAlpha = Mathf.Lerp(0f, 0.75f, t);
                Array.ForEach(childrenTexts, delegate (TextMeshProUGUI te)
                {
                    te.color = ViewUtil.GetColorWithAlpha(te.color, textAlpha);
                });
                Array.ForEach(borders, delegate (Image b)
                {
                    b.color = ViewUtil.GetColorWithAlpha(b.color, panelAlpha);
                });
                panel.color = ViewUtil.GetColorWithAlpha(panel.color, panelAlpha);
            });
            yield return ViewUtil.BaseCoroutine(fade, duration, interpolation, fallback);
        }

        private IEnumerator Duplicate(Card card)
        {
            // Has an idle Doppelganger from the parent MeldScreenView imitate the card before the
            // card moves, then waits one frame.
            MeldScreenView view = GetComponentInParent<MeldScreenView>();
            Doppelganger dp = view.GetIdleDoppelganger();
            dp.Imitate(card);
            yield return null;
        }

        /// <summary>
        /// Setting transform.parent keeps the card's world pose, so the local values read after
        /// reparenting describe where the card sits inside the target row, and the lerp starts from
        /// there. The move ends at scale CARD_SCALE, at x = xOffset and z = Z_INDEX, tilted by
        /// Y_ROTATION.
        /// </summary>
        private IEnumerator MoveCard(Card card, RectTransform transform, float xOffset)
        {
            card.transform.parent = transform;
            Vector3 scale = new Vector3(CARD_SCALE, CARD_SCALE, CARD_SCALE);
            Vector3 destination = new Vector3(xOffset, 0, Z_INDEX);
            Quaternion rotation = Quaternion.Euler(0, Y_ROTATION, 0);
            Vector3 initialPosition = card.transform.localPosition;
            Vector3 initialScale = card.transform.localScale;
            Quaternion initialRotation = card.transform.localRotation;
            PeakCoroutine meldMove = new PeakCoroutine(delegate (float t)
            {
                if (!interrupted)
                {
                    card.transform.localScale = Vector3.Lerp(initialScale, scale, t);
                    card.transform.localPosition = Vector3.Lerp(initialPosition, destination, t);
                    card.transform.localRotation = Quaternion.Lerp(initialRotation, rotation, t);
                }
            });
            yield return ViewUtil.BaseCoroutine(meldMove, moveDuration, layoffInterpolation);
        }

        /// <summary>
        /// Position lerps to x on the target row, while scale and depth are offset by layoffMove(t)
        /// times SCALE_COEFFICIENT and LAYOFF_Z_OFFSET. At a curve value of 0.5 the card is 50
        /// units larger and sits at z -45. If the curve is 0 at t = 1, the card ends at its
        /// starting scale and at z = Z_INDEX.
        /// </summary>
        private IEnumerator LayoffMove(Card card, RectTransform transform, float x)
        {
            card.transform.parent = transform;
            Vector3 initialScale = card.transform.localScale;
            Vector3 initialPosition = card.transform.localPosition;
            PeakCoroutine layoff = new PeakCoroutine(delegate (float t)
            {
                if (!interrupted)
                {
                    float scale = SCALE_COEFFICIENT * layoffMove.Evaluate(t);
                    float zOffset = LAYOFF_Z_OFFSET * layoffMove.Evaluate(t);
                    card.transform.localScale = initialScale + new Vector3(scale, scale, scale);
                    card.transform.localPosition = Vector3.Lerp(initialPosition, new Vector3(x, 0, Z_INDEX + zOffset), t);
                }
            });
            yield return StartCoroutine(ViewUtil.BaseCoroutine(layoff, moveDuration, layoffInterpolation));
        }

        private IEnumerator Delay()
        {
            yield return new WaitForSeconds(moveDelay);
        }

        public CoroutineChain GetDeadwoodChain(UserType user)
        {
            UserMeldData data;
            RectTransform transform;
            if (user == UserType.PLAYER)
            {
                data = player;
                transform = playerDeadwood;
            }
            else
            {
                data = opponent;
                transform = opponentDeadwood;
            }
            CoroutineChain chain = CoroutineChain.StartChain(StartCoroutine);
            int cardCount = data.leftCards.Length;
            float separation = GetSeparation(transform, cardCount);
            // Centres the row. For example, 4 cards with separation 30 give startX -45 and x
            // values of -45, -15, 15 and 45.
            float startX = -(cardCount - 1) * separation * 0.5f;
            for (int i = 0; i < data.leftCards.Length; i++)
            {
                Card card = data.leftCards[i];
                card.InstanceClickable = false;
                float x = (startX + i * separation);
                // Each card queues a random meld sound, its move and a moveDelay wait. Delay() is
                // called per card because an enumerator can only run once.
                chain.Add(() => audioManager.PlayRandomSfx("Meld card 1", "Meld card 2", "Meld card 3"));
                chain.Parallel(MoveCard(card, transform, x)).Add(Delay());
            }
            int remaining = 0;
            foreach (Card card in data.leftCards)
            {
                // Deadwood value, with any rank above 10 counted as 10.
                remaining += Mathf.Min((int)card.model.Rank, 10);
            }
            // Feedback appears only for the winning player's own deadwood. Undercut comes first,
            // then exactly 1 point, then 2 to 4 points; 0 points, or 5 and above, show nothing.
            if (winner == UserType.PLAYER && user == UserType.PLAYER)
            {
                if (finishType == UNDERCUT)
                {
                    deadwoodText.Initialize(FeedbackType.UNDERCUT, 0f);
                    chain.Parallel(deadwoodText.Play());
                }
                else if (remaining == 1)
                {
                    deadwoodText.Initialize(FeedbackType.WINNER_ONE_CARD_LEFT, 0f);
                    chain.Parallel(deadwoodText.Play());
                }
                else if (remaining < 5 && remaining > 0)
                {
                    deadwoodText.Initialize(FeedbackType.WINNER_LESS_THAN_FIVE, 0f);
                    chain.Parallel(deadwoodText.Play());
                }
            }
            // Evaluated now, so this tail wait uses the moveDuration and moveDelay in force when
            // the chain is built.
            chain.Delay(moveDuration - moveDelay);
            return chain;
        }

        public CoroutineChain GetMeldChain(UserType user)
        {
            UserMeldData data;
            RectTransform transform;
            if (user == UserType.PLAYER)
            {
                data = player;
                transform = playerMeld;
            }
            else
            {
                data = opponent;
                transform = opponentMeld;
            }
            // Unlike the deadwood chain, this one runs on the injected coroutineRunner instead of
            // this behaviour.
            CoroutineChain chain = CoroutineChain.StartChain(coroutineRunner);
            int cardCount = GetMeldCardCount(data);
            float separation = GetMeldSeparation(transform, cardCount, data.validPiles.Length);
            // startX is minus half the position of the last slot, which centres all groups.
            // Example: groups of 3 and 4 cards with separation 20 and groupSpacing 40 put the last
            // slot at 6 × 20 + 40 = 160, so startX is -80.
            float startX = -GetMeldPosition(cardCount - 1, data.validPiles.Length - 1, separation) * 0.5f;
            for (int i = 0, cardNum = 0; i < data.validPiles.Length; i++)
            {
                MeldGroup meldGroup = data.validPiles[i];
                for (int j = 0; j < meldGroup.groupCards.Length; j++, cardNum++)
                {
                    Card card = meldGroup.groupCards[j];
                    // continue still runs the loop's increments, so a null slot keeps its place in
                    // cardNum and leaves a gap. GetLayoffChain fills that gap through an attached
                    // card's layoutIndex.
                    if (card == null)
                    {
                        continue;
                    }
                    card.InstanceClickable = false;
                    float x = (startX + GetMeldPosition(cardNum, i, separation));
                    chain.Add(() => audioManager.PlayRandomSfx("Meld card 1", "Meld card 2", "Meld card 3"));
                    chain.Parallel(MoveCard(card, transform, x)).Add(Delay());
                }
                if (winner == UserType.PLAYER && user == UserType.PLAYER && finishType != UNDERCUT)
                {
                    // actualCardCount is the slot index of this group's first card, and textX is
                    // the middle of the group. In the example above, group 1 starts at slot 3, so
                    // groupX = 3 × 20 + 40 = 100 and textX = -80 + 100 + 1.5 × 20 = 50, halfway
                    // between its cards at 20 and 80.
                    int actualCardCount = cardNum - meldGroup.groupCards.Length;
                    float groupX = actualCardCount * separation + i * groupSpacing;
                    float textX = startX + groupX + (meldGroup.groupCards.Length - 1) * 0.5f * separation;
                    // meldTexts is indexed by group number, and every group from the third onward
                    // uses WINNER_THIRD_SET.
                    FeedbackType type = FeedbackTypeForMeldChain(i);
                    meldTexts[i].Initialize(type, textX);
                    chain.Parallel(meldTexts[i].Play());
                }
            }
            return chain;
        }

        /// <summary>
        /// Lays off the given user's removedCards onto the other user's melds. Each card moves to
        /// its slot in the target meld and then on to the layoff row.
        /// </summary>
        public CoroutineChain GetLayoffChain(UserType user)
        {
            UserMeldData data;
            UserMeldData targets;
            RectTransform target;
            if (user == UserType.PLAYER)
            {
                data = player;
                targets = opponent;
                target = opponentMeld;
            }
            else
            {
                data = opponent;
                targets = player;
                target = playerMeld;
            }
            CoroutineChain chain = CoroutineChain.StartChain(coroutineRunner);
            float removedCardsSeparation = GetSeparation(layoff, data.removedCards.Length);
            float removedCardsStartX = -(data.removedCards.Length - 1) * removedCardsSeparation * 0.5f;
            int meldedCardCount = GetMeldCardCount(targets);
            float targetMeldSeparation = GetMeldSeparation(target, meldedCardCount, targets.validPiles.Length);
            // Uses the same layout as GetMeldChain for the target, so targetX lands on the slot
            // reserved for the attached card.
            float targetMeldStartX = -GetMeldPosition(meldedCardCount - 1, targets.validPiles.Length - 1, targetMeldSeparation) * 0.5f;
            for (int i = 0, cardNumber = 0; i < targets.validPiles.Length; i++)
            {
                MeldGroup meldGroup = targets.validPiles[i];
                // Runs with more than one attached card are reordered first, so that cards attach
                // outward from the run.
                if (meldGroup.type == Set.Type.RUN && meldGroup.attachedCards.Length > 1)
                {
                    RearrangeAttachOrder(meldGroup);
                }
                for (int j = 0; j < meldGroup.attachedCards.Length; j++)
                {
                    AttachedCard attachedCard = meldGroup.attachedCards[j];
                    // Attached cards that are not among this user's removedCards are skipped, but
                    // cardNumber still advances for them. Layoff-row x values therefore count
                    // every attached card met so far.
                    Card card = FindCardInRemovedCards(data, attachedCard.rawIndex);
                    if (card != null)
                    {
                        card.InstanceClickable = false;
                        float targetX = targetMeldStartX + GetMeldPosition(attachedCard.layoutIndex, i, targetMeldSeparation);
                        float layoffX = removedCardsStartX + cardNumber * removedCardsSeparation;
                        // For each card: a sound, a doppelganger, the move onto the meld, a second
                        // sound, another doppelganger, the move to the layoff row, then a fixed
                        // LAYOFF_DELAY wait that SkipAnimations does not shorten. Each Duplicate
                        // and LayoffMove call creates its own enumerator.
                        chain.Add(() => audioManager.PlaySfx("Layoff card part 1", true)).
                            Add(Duplicate(card)).
                            Add(LayoffMove(card, target, targetX)).
                            Add(() => audioManager.PlaySfx("Layoff card part 2", true)).
                            Add(Duplicate(card)).
                            Add(LayoffMove(card, layoff, layoffX)).
                            Delay(LAYOFF_DELAY);
                    }
                    cardNumber++;
                }
            }
            // The layoff feedback appears only when the opponent won and the player laid off at
            // least one card.
            if (winner == UserType.OPPONENT && user == UserType.PLAYER && data.removedCards.Length > 0)
            {
                // Header x example: 3 removed cards with separation 30 give removedCardsStartX
                // -30, so the header sits at -30 + 1.5 × 30 = 15.
                float layoffHeaderX = removedCardsStartX + data.removedCards.Length * 0.5f * removedCardsSeparation;
                FeedbackType type = FeedbackTypeForLayoffChain(data.removedCards.Length);
                layoffText.Initialize(type, layoffHeaderX);
                chain.Parallel(layoffText.Play());
            }
            return chain;
        }

        private Card FindCardInRemovedCards(UserMeldData data, int rawIndex)
        {
            for (int i = 0; i < data.removedCards.Length; i++)
            {
                Card card = data.removedCards[i];
                if (card.RawIndex == rawIndex)
                {
                    return card;
                }
            }
            return null;
        }

        /// <summary>
        /// Counts empty slots before the run's first card (left) and empty slots after it (right).
        /// It then sorts the attached cards by rank, gives the lowest leftSideCount cards to the
        /// left side and the rest to the right, and orders the left side from high to low. Example:
        /// slots [null, null, 5, 6, 7, null] with attached ranks 8, 3 and 4 become 4, 3, 8.
        /// </summary>
        private void RearrangeAttachOrder(MeldGroup meldGroup)
        {
            Card[] groupCards = meldGroup.groupCards;
            int leftSideCount = 0;
            int rightSideCount = 0;
            bool rightHit = false;
            for (int i = 0; i < groupCards.Length; i++)
            {
                if (groupCards[i] == null)
                {
                    if (!rightHit)
                    {
                        leftSideCount++;
                    }
                    else
                    {
                        rightSideCount++;
                    }
                }
                else
                {
                    rightHit = true;
                }
            }
            AttachedCard[] leftSide = new AttachedCard[leftSideCount];
            AttachedCard[] rightSide = new AttachedCard[rightSideCount];
            Array.Sort(meldGroup.attachedCards, ascendingComparison);
            for (int i = 0, l = 0, r = 0; i < meldGroup.attachedCards.Length; i++)
            {
                AttachedCard c = meldGroup.attachedCards[i];
                if (i < leftSideCount)
                {
                    leftSide[l++] = c;
                }
                else
                {
                    rightSide[r++] = c;
                }
            }
            Array.Sort(leftSide, descendingComparison);
            Array.Sort(rightSide, ascendingComparison);
            for (int i = 0, l = 0, r = 0; i < meldGroup.attachedCards.Length; i++)
            {
                if (i < leftSide.Length)
                {
                    meldGroup.attachedCards[i] = leftSide[l++];
                }
                else
                {
                    meldGroup.attachedCards[i] = rightSide[r++];
                }
            }
        }

        /// <summary>
        /// Counts slots with null entries included, since it sums the lengths of groupCards.
        /// </summary>
        private int GetMeldCardCount(UserMeldData data)
        {
            int count = 0;
            for (int i = 0; i < data.validPiles.Length; i++)
            {
                MeldGroup group = data.validPiles[i];
                count += group.groupCards.Length;
            }
            return count;
        }

        /// <summary>
        /// Spreads cards across the rect width minus padding on both sides, capped at
        /// maxSeparation. Width 500, padding 25 and 10 cards give 450 / 9 = 50. For a single card,
        /// the float division yields infinity without an exception, and the ternary returns 0
        /// instead.
        /// </summary>
        private float GetSeparation(RectTransform rect, int cardCount)
        {
            float areaWidth = rect.sizeDelta.x - padding * 2;
            float minDistance = areaWidth / (cardCount - 1);
            return Mathf.Min(cardCount == 1 ? 0f : minDistance, maxSeparation);
        }

        /// <summary>
        /// Works like GetSeparation, but also removes the groupSpacing gaps between groups from the
        /// width before dividing.
        /// </summary>
        private float GetMeldSeparation(RectTransform rect, int cardCount, int groupCount)
        {

            float areaWidth = rect.sizeDelta.x - (padding * 2 + (groupCount - 1) * groupSpacing);
            float minDistance = areaWidth / (cardCount - 1);
            return Mathf.Min(cardCount == 1 ? 0f : minDistance, maxSeparation);
        }

        /// <summary>
        /// Gives a slot's x relative to the row start: each earlier card adds one separation and
        /// each earlier group adds one groupSpacing.
        /// </summary>
        private float GetMeldPosition(int cardIndex, int groupIndex, float separation)
        {
            return cardIndex * separation + groupIndex * groupSpacing;
        }

        private FeedbackType FeedbackTypeForMeldChain(int setNumber)
        {
            if (setNumber == 0)
            {
                return FeedbackType.WINNER_FIRST_SET;
            }
            else if (setNumber == 1)
            {
                return FeedbackType.WINNER_SECOND_SET;
            }
            else
            {
                return FeedbackType.WINNER_THIRD_SET;
            }
        }

        /// <summary>
        /// Counts above three, and any count below one, fall through to LOSER_MORE_THAN_THREE.
        /// GetLayoffChain only passes counts above zero.
        /// </summary>
        private FeedbackType FeedbackTypeForLayoffChain(int layoffCount)
        {
            if (layoffCount == 1)
            {
                return FeedbackType.LOSER_ONE_LAYOFF;
            }
            else if (layoffCount == 2)
            {
                return FeedbackType.LOSER_TWO_LAYOFF;
            }
            else if (layoffCount == 3)
            {
                return FeedbackType.LOSER_THREE_LAYOFF;
            }
            else
            {
                return FeedbackType.LOSER_MORE_THAN_THREE;
            }
        }
    }
}
