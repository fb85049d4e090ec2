/*
 * Finds melds in a gin rummy hand and keeps up to three of them in fixed slots for display and
 * play decisions. CheckForSets first clears stored sets whose cards no longer sit next to each
 * other in the hand. It then scans the hand left to right for runs (same suit, ranks one apart)
 * and groups (same rank) of three or more neighbouring cards, and SetBestSets replaces every slot
 * with what it found. The remaining methods read the slots to pick a spare end card, choose
 * highlight colours, export card indices per set and classify single cards. Slots are structs
 * holding card arrays by reference, so clearing a slot also empties any copy earlier returned by
 * GetSet.
 */
using System;
using System.Collections.Generic;
using net.fendenor.gaminglib.card;

namespace net.fendenor.ginrummy.game
{
    /// <summary>
    /// A meld kind plus a card array; GetCardCount assumes filled slots come first, followed only
    /// by nulls.
    /// </summary>
    public struct Set
    {
        public enum Type
        {
            /// <summary>
            /// NONE marks an empty or discarded slot.
            /// </summary>
            NONE = -1,
            GROUP = 0,
            RUN = 1,
        };

        public Type type;
        public Card[] cards;

        public Set(Type type, Card[] cards)
        {
            this.type = type;
            this.cards = cards;
        }

        public int GetCardCount()
        {
            int size = 0;
            // Stops at the first null, so [A, B, null, C] counts as 2.
            for (int len = cards.Length; size < len && cards[size] != null; size++) { }
            return size;
        }
    }

    public class CardSorter
    {
        public static BySuit BY_SUIT_COMPARER = new BySuit();
        public static ByRank BY_RANK_COMPARER = new ByRank();

        /// <summary>
        /// Three slots of eleven cards each; SetBestSets later swaps in the found sets' own
        /// eleven-slot arrays.
        /// </summary>
        private readonly Set[] sets = {
            new Set(Set.Type.NONE, new Card[11]),
            new Set(Set.Type.NONE, new Card[11]),
            new Set(Set.Type.NONE, new Card[11]),
        };

        public CardSorter()
        {
        }

        private static void SortByRank(Card[] array, int offset = 0)
        {
            // ByRank orders nulls last, so sorting the whole array keeps filled cards packed at
            // the front.
            Array.Sort(array, offset, array.Length - offset, BY_RANK_COMPARER);
        }

        public Set GetSet(int index)
        {
            return sets[index];
        }

        /// <summary>
        /// Returns the highest-ranked end card among sets of four or more, because removing an end
        /// still leaves a meld of at least three. Returns null when no set has more than three
        /// cards. Example: with 3♣4♣5♣6♣ and four nines, and 6♣ unthrowable, the run offers 3♣ and
        /// the group offers its first nine, which wins on rank.
        /// </summary>
        public Card GetSpareFromSet(int unthrowableCardRawIndex)
        {
            Card bestCompareCard = null;

            for (var i = 0; i < sets.Length; i++)
            {
                var set = sets[i];

                var cardCount = set.GetCardCount();
                if (cardCount > 3)
                {
                    Card spareCard = null;
                    for (var k = 0; k < set.cards.Length; k++)
                    {
                        var card = set.cards[k];
                        if (card != null)
                        {
                            // Only the first and last filled positions are candidates; taking a
                            // middle card would split a run.
                            if (k == 0 || k == cardCount - 1)
                            {
                                if (card.RawIndex != unthrowableCardRawIndex)
                                {
                                    // Strict comparison keeps the earlier card when ranks tie.
                                    if (spareCard == null || (int)card.Rank > (int)spareCard.Rank)
                                    {
                                        spareCard = card;
                                    }
                                }
                            }
                        }
                    }

                    if (bestCompareCard == null || (int)spareCard.Rank > (int)bestCompareCard.Rank)
                    {
                        bestCompareCard = spareCard;
                    }
                }
            }

            return bestCompareCard;
        }

        /// <summary>
        /// Looks only at the first slot: a run qualifies when its first card is a heart or diamond,
        /// a group when at least half its cards are.
        /// </summary>
        public bool IsSkipYellowHighlightNeeded()
        {
            bool result = false;
            Set set = GetSet(0);
            if (set.type == Set.Type.RUN)
            {
                Card card = GetSet(0).cards[0];
                if (card != null)
                {
                    if (card.Suit == SuitType.HEART || card.Suit == SuitType.DIAMOND)
                    {
                        result = true;
                    }
                }
            }
            else if (set.type == Set.Type.GROUP)
            {
                int countLength = set.GetCardCount();
                if (countLength > 0)
                {
                    int heartOrDiamondCount = 0;
                    for (var j = 0; j < countLength; j++)
                    {

                        Card card = set.cards[j];
                        if (card.Suit == SuitType.HEART || card.Suit == SuitType.DIAMOND)
                        {
                            heartOrDiamondCount++;
                        }
                    }

                    // Float division makes odd sizes need a majority: 2 of 3 passes (2 ≥ 1.5), 1
                    // of 3 fails, while 2 of 4 passes at exactly half.
                    if (heartOrDiamondCount >= countLength / 2f)
                    {
                        result = true;
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Cards in slot k get highlight index 2 + k, one higher when the skip flag is set,
        /// wrapping back to 2 once it reaches the number of enum names; cards in no slot get DARK.
        /// Example: slot 1 with the flag gives 4.
        /// </summary>
        public CardModel.HighlightType GetCardHightlight(Card card, bool isSkipYellowHighlightNeeded)
        {
            var length = Enum.GetNames(typeof(CardModel.HighlightType)).Length;

            var start = 2;
            // Fixed bounds of 3 and 11 match the slot count and slot array size.
            for (var k = 0; k < 3; k++)
            {
                for (var l = 0; l < 11; l++)
                {
                    if (sets[k].cards[l] == card)
                    {
                        var index = start + k;
                        if (isSkipYellowHighlightNeeded)
                        {
                            index++;
                        }

                        if (index >= length)
                        {
                            index = start;
                        }

                        return (CardModel.HighlightType)index;
                    }
                }
            }

            return CardModel.HighlightType.DARK;
        }

        /// <summary>
        /// Builds one entry per filled slot, listing each card's RawIndex except the card being
        /// thrown, with the set type passed as its int value. Run slots are sorted by rank in place
        /// first, so their stored order changes.
        /// </summary>
        public List<CardGroupData> GetCardGroupData(int throwCardRawIndex)
        {
            List<CardGroupData> list = new List<CardGroupData>();
            for (int i = 0; i < sets.Length; i++)
            {
                // Found sets are packed from slot 0, so the first empty slot ends the list.
                if (sets[i].cards[0] == null)
                {
                    break;
                }

                if (sets[i].type == Set.Type.RUN)
                {
                    SortByRank(sets[i].cards);
                }

                List<int> cardIndexList = new List<int>();
                for (int j = 0; j < sets[i].cards.Length; j++)
                {
                    Card card = sets[i].cards[j];
                    if (card == null)
                    {
                        break;
                    }

                    if (card.RawIndex != throwCardRawIndex)
                    {
                        cardIndexList.Add(card.RawIndex);
                    }
                }

                var cardGroupData = new CardGroupData(cardIndexList, null, (int)sets[i].type);

                list.Add(cardGroupData);
            }

            return list;
        }

        /// <summary>
        /// Clears any stored set whose cards are not at consecutive hand positions in stored order.
        /// For example, [5♥,6♥,7♥] at positions 3, 4 and 5 survives, but it is cleared once 6♥
        /// moves to position 0.
        /// </summary>
        public void CheckForSets(Card[] cards)
        {
            int length = sets.Length;
            for (int i = 0; i < length; i++)
            {
                var sortSet = sets[i];
                if (sortSet.type == Set.Type.NONE)
                {
                    ClearSet(i);
                    continue;
                }

                int sortSetPos = 0;
                for (int k2 = sortSet.cards.Length, n = 0; n < k2; n++)
                {
                    Card sortSetCard = sortSet.cards[n];
                    if (sortSetCard == null)
                    {
                        break;
                    }

                    // Array.IndexOf matches by Equals and gives -1 for a card not in the hand.
                    int setCardPos = Array.IndexOf(cards, sortSetCard);
                    if (n == 0 || setCardPos == sortSetPos + 1)
                    {
                        sortSetPos = setCardPos;
                    }
                    else
                    {
                        ClearSet(i);
                        break;
                    }
                }
            }

            // Scans the hand; each start card grows one chain of adjacent cards, either a run or a
            // group but never both.
            var list = new List<Set>();
            int cardCount = cards.Length;
            for (int i = 0; i < cardCount; i++)
            {
                Card actualCard = cards[i];
                if (actualCard == null)
                {
                    continue;
                }

                int streak = 1;
                int groupCount = 1;
                // GetSetType reads the slots that survived the check above, so a card in a kept
                // group cannot extend a run and a card in a kept run cannot join a group.
                Set.Type actualSetType = GetSetType(actualCard);
                RankType actualRank = actualCard.Rank;
                for (int j = i + 1; j < cardCount; j++)
                {
                    Card nextCard = cards[j];
                    Set.Type nextCardSetType = GetSetType(nextCard);
                    bool shouldBreak;
                    // A run extends when the next card shares the first card's suit and is one
                    // rank from the previous chain card, in either direction; shouldBreak is true
                    // whenever the chain grew.
                    if (nextCard != null && actualCard.Suit == nextCard.Suit && Math.Abs((int)actualRank - (int)nextCard.Rank) == 1 && actualSetType != Set.Type.GROUP && nextCardSetType != Set.Type.GROUP && groupCount == 1)
                    {
                        shouldBreak = true;
                        streak += 1;
                        actualRank = nextCard.Rank;
                    }
                    else if (nextCard != null && actualCard.Rank == nextCard.Rank && actualSetType != Set.Type.RUN && nextCardSetType != Set.Type.RUN && streak == 1)
                    {
                        shouldBreak = true;
                        groupCount++;
                    }
                    else
                    {
                        shouldBreak = false;
                    }

                    // A chain of three or more is recorded once it stops growing or reaches the
                    // last card. Example: 5♥6♥7♥8♣ reaches streak 3 at j = 2, 8♣ stops it at j =
                    // 3, and the set is cards 0 to 2.
                    if (groupCount >= 3 || streak >= 3)
                    {
                        if (!shouldBreak || j == cardCount - 1)
                        {
                            int maxSetLength = Math.Max(streak, groupCount);
                            Card[] bestCardSet = new Card[11];
                            var k = 0;
                            // Chain members are always adjacent, so the cards from i onward are
                            // exactly the chain.
                            for (int m = i; m < i + maxSetLength; m++)
                            {
                                bestCardSet[k] = cards[m];
                                k++;
                            }

                            // After the outer increment, scanning resumes at j, the card that
                            // stopped the chain.
                            i = j - 1;
                            Set.Type setType = streak > groupCount ? Set.Type.RUN : Set.Type.GROUP;
                            Set item = new Set
                            {
                                cards = bestCardSet,
                                type = setType
                            };
                            list.Add(item);
                        }
                    }

                    if (!shouldBreak)
                    {
                        break;
                    }
                }
            }

            // Replaces all slots, including those kept above, which are kept only if rediscovered;
            // more than three found sets would not fit the three slots.
            SetBestSets(list);
        }

        /// <summary>
        /// Matches by Equals, and a null card matches the first empty position. It throws with the
        /// whole hand spelled out when the card is absent, and throws when the hand array is null.
        /// </summary>
        public int FindIndex(Card[] cards, Card card)
        {
            string cardStr = card == null ? "null" : card.ToString();
            if (cards == null)
            {
                throw new Exception("Cannot find [" + card + "]. Hand is empty");
            }

            for (int i = 0; i < cards.Length; i++)
            {
                var cardNull = card == null && cards[i] == null;
                var cardNotNullAndEquals = card != null && card.Equals(cards[i]);
                if (cardNull || cardNotNullAndEquals)
                {
                    return i;
                }
            }

            string text = "Cannot find [" + cardStr + "] in hand [";
            for (int i = 0; i < cards.Length; i++)
            {
                text += cards[i] == null ? "null" : cards[i].ToString();
                if (i < cards.Length - 1)
                {
                    text += ",";
                }
            }
            text += "]";
            throw new Exception(text);
        }

        /// <summary>
        /// Nulls the array in place, which also empties struct copies sharing it.
        /// </summary>
        private void ClearSet(int index)
        {
            int length = sets[index].cards.Length;
            for (int i = 0; i < length; i++)
            {
                sets[index].cards[i] = null;
            }

            sets[index].type = Set.Type.NONE;
        }

        public void ClearSets()
        {
            int length = sets.Length;
            for (int i = 0; i < length; i++)
            {
                int length2 = sets[i].cards.Length;
                for (int j = 0; j < length2; j++)
                {
                    sets[i].cards[j] = null;
                }

                sets[i].type = Set.Type.NONE;
            }
        }

        /// <summary>
        /// Clears first so slots beyond the list stay NONE, then stores each Set, which keeps the
        /// list's card array by reference. A list longer than three throws
        /// IndexOutOfRangeException.
        /// </summary>
        public void SetBestSets(List<Set> bestSets)
        {
            ClearSets();
            int count = bestSets.Count;
            for (int i = 0; i < count; i++)
            {
                sets[i] = bestSets[i];
            }
        }

        public Set.Type GetSetType(Card card)
        {
            // Needed because empty slots hold null and would otherwise match.
            if (card == null)
            {
                return Set.Type.NONE;
            }

            int length = sets.Length;
            for (int i = 0; i < length; i++)
            {
                Set set = sets[i];
                int length2 = set.cards.Length;
                for (int j = 0; j < length2; j++)
                {
                    // Uses ==, and the first slot holding the card decides the type.
                    if (card == set.cards[j])
                    {
                        return set.type;
                    }
                }
            }

            return Set.Type.NONE;
        }

        public int GetSetCount()
        {
            int count = 0;
            int length = sets.Length;
            for (int i = 0; i < length; i++)
            {
                if (sets[i].type != Set.Type.NONE)
                {
                    count++;
                }
            }

            return count;
        }
    }

    public class BySuit : IComparer<Card>
    {
        public int Compare(Card x, Card y)
        {
            // Nulls sort after any card; otherwise suits ascend by numeric value.
            if (x == null)
            {
                return y == null ? 0 : 1;
            }

            if (y == null)
            {
                return -1;
            }

            return (int)x.Suit - (int)y.Suit;
        }
    }

    public class ByRank : IComparer<Card>
    {
        public int Compare(Card x, Card y)
        {
            if (x == null)
            {
                return y == null ? 0 : 1;
            }

            if (y == null)
            {
                return -1;
            }

            if (x.Rank == y.Rank)
            {
                // Swapped arguments order equal ranks by descending suit.
                return CardSorter.BY_SUIT_COMPARER.Compare(y, x);
            }

            return (int)x.Rank - (int)y.Rank;
        }
    }
}
