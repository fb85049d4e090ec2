/*
 * Rearranges a hand of Card objects so melds come first and passes them to a CardSorter, either
 * through an exhaustive search (SortCards) or through greedy sorting passes (RunSort,
 * RunSortWithGroup, GroupSort, GroupSortWithRun). SortCards copies the non-null cards into
 * rank/suit values and calls FindSort. FindSort recurses through FindEligibleSetsForGroup and
 * FindEligibleSetsForRun, each of which takes one meld out of the pool and recurses on what is
 * left. CheckDeadwood scores leftover pools and keeps the best in the shared fields bestSets,
 * remainingCards and bestDeadwood, which SetCardSorterSets and ArrangeCardOrder then read. The
 * greedy passes instead sort the array with a comparer and let FindSet pull adjacent melds to the
 * front.
 */
using System.Collections.Generic;
using net.fendenor.gaminglib.card;

namespace net.fendenor.ginrummy.game
{
    public class AutoSorter
    {
        private readonly BySuit bySuitComparer = new BySuit();
        private readonly ByRank byRankComparer = new ByRank();
        private readonly AutoSortCardByRank autoSortCardByRank = new AutoSortCardByRank();
        /// <summary>
        /// Results of the search: they are reset at the start of SortCards and replaced whenever
        /// CheckDeadwood accepts a pool.
        /// </summary>
        private List<AutoSortSet> bestSets;
        private AutoSortCard[] remainingCards;
        /// <summary>
        /// Deadwood of the best arrangement so far; -1 means nothing has been scored yet, and 0
        /// stops all further recursion.
        /// </summary>
        public int bestDeadwood;
        /// <summary>
        /// These lists hold cards that joined a group or run found from the top-level pool;
        /// FindSort does not reuse them there as pivots of that kind.
        /// </summary>
        private List<AutoSortCard> checkedForRun;
        private List<AutoSortCard> checkedForGroup;
        /// <summary>
        /// Scratch buffer indexed by rank minus one and refilled by every FindEligibleSetsForRun
        /// call; it is read only before that method recurses.
        /// </summary>
        private AutoSortCard[] sameSuit;
        /// <summary>
        /// Counts every slot of the input, including null slots, while validCardCount counts only
        /// real cards.
        /// </summary>
        private int totalCardCount;
        private int validCardCount;
        private const int sameSuitCardCount = 13;
        private const int defaultDeadwoodValue = -1;

        /// <summary>
        /// Null slots are dropped before the search, and the result is written back into the same
        /// array, which keeps its length.
        /// </summary>
        public void SortCards(Card[] cards, CardSorter cardSorter)
        {
            bestSets = new List<AutoSortSet>();
            bestDeadwood = defaultDeadwoodValue;
            checkedForRun = new List<AutoSortCard>();
            checkedForGroup = new List<AutoSortCard>();
            sameSuit = new AutoSortCard[sameSuitCardCount];
            totalCardCount = cards.Length;
            var validCards = new AutoSortCard[totalCardCount];
            int index = 0;
            for (int i = 0; i < totalCardCount; i++)
            {
                Card card = cards[i];
                if (card == null)
                {
                    continue;
                }
                validCards[index] = new AutoSortCard(card);
                index++;
            }
            System.Array.Resize(ref validCards, index);
            validCardCount = validCards.Length;
            var currentSets = new List<AutoSortSet>();
            FindSort(validCards, currentSets);
            // Both steps find cards in the caller's array by rank and suit, not by position.
            SetCardSorterSets(cards, cardSorter);
            ArrangeCardOrder(cards);
        }

        /// <summary>
        /// Returns the first non-null card with the given rank and suit, or null if no card
        /// matches.
        /// </summary>
        private Card GetCard(Card[] cards, RankType rankType, SuitType suitType)
        {
            int totalCount = cards.Length;
            for (int i = 0; i < totalCount; i++)
            {
                var card = cards[i];
                if (card == null)
                {
                    continue;
                }
                if(card.Rank == rankType && card.Suit == suitType)
                {
                    return card;
                }
            }
            return null;
        }
        
        /// <summary>
        /// Maps each best set back to the caller's Card objects, in set order, inside an 11-slot
        /// array whose unused slots stay null; with no sorter it returns at once.
        /// </summary>
        private void SetCardSorterSets(Card[] cards, CardSorter cardSorter)
        {
            if (cardSorter == null)
            {
                return;
            }
            var realBestSets = new List<Set>();
            var bestSetCount = bestSets.Count;
            for (int i = 0; i < bestSetCount; i++)
            {
                var autoSortSet = bestSets[i];
                var realCards = new Card[11];
                var setCardCount = autoSortSet.cards.Count;
                for (int j = 0; j < setCardCount; j++)
                {
                    var autoSortCard = autoSortSet.cards[j];

                    var card = GetCard(cards, autoSortCard.rank, autoSortCard.suit);
                    realCards[j] = card;
                }
                var realBestSet = new Set
                {
                    type = autoSortSet.type,
                    cards = realCards
                };
                realBestSets.Add(realBestSet);
            }
            cardSorter.SetBestSets(realBestSets);
        }

        /// <summary>
        /// Swaps the first card matching the given rank and suit into targetIndex; if no card
        /// matches, the array is left unchanged. Example: [A, B, C] with target 0 and match C
        /// becomes [C, B, A].
        /// </summary>
        private void SwapCards(int targetIndex, Card[] cards, AutoSortCard autoSortCard)
        {
            var cardIndex = -1;
            Card card = null;
            int totalCount = cards.Length;
            for (int i = 0; i < totalCount; i++)
            {
                card = cards[i];
                if (card == null)
                {
                    continue;
                }
                if(card.Rank == autoSortCard.rank && card.Suit == autoSortCard.suit)
                {
                    cardIndex = i;
                    break;
                }
            }
            if (cardIndex == -1)
            {
                return;
            }
            var tempCard = cards[targetIndex];
            cards[targetIndex] = card;
            cards[cardIndex] = tempCard;
        }

        /// <summary>
        /// Fills the front slots in order, taking the cards of each best set in turn and then the
        /// leftover cards as ordered by ArrangeRemainingCards, swapping each card into the next
        /// free slot.
        /// </summary>
        private void ArrangeCardOrder(Card[] cards)
        {
            int totalCardCount = cards.Length;
            var swapCount = 0;
            var bestSetCount = bestSets.Count;
            for (int i = 0; i < bestSetCount; i++)
            {
                var autoSortSet = bestSets[i];
                var setCardCount = autoSortSet.cards.Count;
                for (int j = 0; j < setCardCount; j++)
                {
                    var autoSortCard = autoSortSet.cards[j];
                    
                    SwapCards(swapCount, cards, autoSortCard);
                    swapCount++;
                }
            }
            
            ArrangeRemainingCards();
            var remainingCardCount = remainingCards.Length;
            for (int i = 0; i < remainingCardCount; i++)
            {
                var autoSortCard = remainingCards[i];
                
                SwapCards(swapCount, cards, autoSortCard);  
                swapCount++;
            }
            // Slots after the last placed card are set to null.
            for (int i = swapCount; i < totalCardCount; i++)
            {
                cards[i] = null;
            }
        }

        /// <summary>
        /// Sorts the unmelded cards by rank and then suit, then moves a same-suit card one or two
        /// ranks higher next to the current card. Example: 2♠ 4♥ 4♠ becomes 2♠ 4♠ 4♥.
        /// </summary>
        private void ArrangeRemainingCards()
        {
            System.Array.Sort(remainingCards, autoSortCardByRank);
            var count = remainingCards.Length;
            for (int i = 0; i < count - 1; i++)
            {
                var currentCard = remainingCards[i];
                var sameRankIndex = -1;
                var firstNextCardIndex = -1;
                var secondNextCardIndex = -1;
                var secondPrevCardIndex = -1;
                // Each test keeps the last matching index: same suit one or two ranks up, same
                // suit one or two ranks down, another suit at the same rank, or another suit
                // exactly one rank up.
                for (int j = 0; j < count; j++)
                {
                    var testCard = remainingCards[j];                    
                    var valueDif = (int)testCard.rank - (int)currentCard.rank;
                    if(testCard.suit == currentCard.suit && valueDif > 0 && valueDif <= 2)
                    {
                        secondNextCardIndex = j;
                    }
                    else if(testCard.suit == currentCard.suit && valueDif >= -2 && valueDif < 0)
                    {
                        secondPrevCardIndex = j;
                    }
                    else if(testCard.suit != currentCard.suit && testCard.rank == currentCard.rank)
                    {
                        sameRankIndex = j;
                    }
                    else if(testCard.suit != currentCard.suit && valueDif == 1)
                    {
                        firstNextCardIndex = j;
                    }
                }
                if(secondNextCardIndex != -1)
                {
                    var secondNextCard = remainingCards[secondNextCardIndex];
                    // A same-suit card two ranks up stays where it is when another suit holds the
                    // rank in between, so 3♣ 4♦ 5♣ is left unchanged.
                    if (((int)secondNextCard.rank - (int)currentCard.rank == 2 && firstNextCardIndex != -1))
                    {
                        continue;
                    }
                    // The partner is already directly after the current card.
                    if (secondNextCardIndex - i == 1)
                    {
                        continue;
                    }
                    // The card is left in place when it already follows its lower same-suit
                    // neighbour, a same-rank card comes later, and its partner is two ranks up.
                    if(sameRankIndex != -1 && sameRankIndex > i && ((int)secondNextCard.rank - (int)currentCard.rank == 2) && secondPrevCardIndex != -1 && i - secondPrevCardIndex == 1)
                    {
                        continue;
                    }
                    // A later card of the same rank takes this slot and the current card moves to
                    // that card's slot, with i jumping there. Example: 3♣ 3♦ 4♣ becomes 3♦ 3♣ 4♣.
                    if(sameRankIndex != -1 && sameRankIndex > i)
                    {
                        var sameRankCard = remainingCards[sameRankIndex];
                        remainingCards[i] = sameRankCard;
                        remainingCards[sameRankIndex] = currentCard;
                        i = sameRankIndex;
                    }                    
                    // The partner is swapped into the slot right after the card at i.
                    remainingCards[secondNextCardIndex] = remainingCards[i + 1];
                    remainingCards[i + 1] = secondNextCard;
                }
            }
        }

        /// <summary>
        /// Each level tries every card except the last as the pivot for a group and for a run,
        /// carrying the melds chosen so far in currentSets.
        /// </summary>
        private void FindSort(AutoSortCard[] cards, List<AutoSortSet> currentSets)
        {
            if (bestDeadwood == 0)
            {
                return;
            }
            int length = cards.Length;
            // Fewer than three cards cannot form a meld, so this pool is final and gets scored.
            if (length < 3)
            {
                CheckDeadwood(cards, currentSets);
                return;
            }
            for (int i = 0; i < length - 1; i++)
            {
                AutoSortCard card = cards[i];
                // This is true only at the top call, and only when the input had no null slots,
                // since totalCardCount counts those slots.
                var isTotalLength = length == totalCardCount;
                if (isTotalLength == false || checkedForGroup.Contains(card) == false)
                    FindEligibleSetsForGroup(cards, card, currentSets);
                if (isTotalLength == false || checkedForRun.Contains(card) == false)
                    FindEligibleSetsForRun(cards, card, currentSets);
            }
            // If no meld has been accepted anywhere yet, the whole pool is scored as deadwood so
            // that a result always exists.
            if (bestSets.Count == 0)
            {
                remainingCards = cards;
                CheckDeadwood(cards, currentSets);
            }
        }

        /// <summary>
        /// Deadwood adds up each rank capped at 10: with Ace as rank 1, a King, a 5 and an Ace give
        /// 10 + 5 + 1 = 16.
        /// </summary>
        private void CheckDeadwood(AutoSortCard[] cards, List<AutoSortSet> currentSets)
        {
            int cardsLength = cards.Length;
            int currentDeadwood = 0;
            for (int i = 0; i < cardsLength; i++)
            {
                AutoSortCard card = cards[i];
                currentDeadwood += System.Math.Min((int)card.rank, 10);
            }
            // With 11 cards, a single leftover card is taken as a perfect result whatever its
            // rank, and setting bestDeadwood to 0 ends the search.
            if (validCardCount == 11 && cardsLength == 1)
            {
                bestSets = currentSets;
                remainingCards = cards;
                bestDeadwood = 0;
            }
            else if (bestDeadwood == defaultDeadwoodValue || currentDeadwood < bestDeadwood)
            {
                // The first scored pool, or any pool with strictly lower deadwood, replaces the
                // best.
                bestSets = currentSets;
                remainingCards = cards;
                bestDeadwood = currentDeadwood;
            }
            else if (currentDeadwood == bestDeadwood)
            {
                // On a tie, groups and four-card groups are counted in both arrangements; the new
                // one wins if either count is lower, even when the other count is higher.
                int bestDeadwoodSetCount = 0;
                int bestFourSetCount = 0;
                var bestSetsCount = bestSets.Count;
                for (int i = 0; i < bestSetsCount; i++)
                {
                    var autoSortSet = bestSets[i];
                    if (autoSortSet.type == Set.Type.GROUP)
                    {
                        bestDeadwoodSetCount++;
                        if (autoSortSet.cards.Count == 4)
                        {
                            bestFourSetCount++;
                        }
                    }
                }
                int currentDeadwoodSetCount = 0;
                int currentFourSetCount = 0;
                var currentSetsCount = currentSets.Count;
                for (int i = 0; i < currentSetsCount; i++)
                {
                    var autoSortSet = currentSets[i];
                    if (autoSortSet.type == Set.Type.GROUP)
                    {
                        currentDeadwoodSetCount++;
                        if (autoSortSet.cards.Count == 4)
                        {
                            currentFourSetCount++;
                        }
                    }
                }                 
                if (currentDeadwoodSetCount < bestDeadwoodSetCount || currentFourSetCount < bestFourSetCount)
                {
                    bestSets = currentSets;
                    remainingCards = cards;
                    bestDeadwood = currentDeadwood;
                }
            }
        }

        /// <summary>
        /// A group needs at least two other-suit cards of the pivot's rank, so it has three or four
        /// cards.
        /// </summary>
        private void FindEligibleSetsForGroup(AutoSortCard[] cards, AutoSortCard pivotCard,
            List<AutoSortSet> currentSets)
        {
            if (bestDeadwood == 0)
            {
                return;
            }
            List<AutoSortCard> groupCards = null;
            int length = cards.Length;
            for (int i = 0; i < length; i++)
            {
                AutoSortCard card = cards[i];
                if (card.rank == pivotCard.rank && card.suit != pivotCard.suit)
                {
                    if (groupCards == null)
                    {
                        groupCards = new List<AutoSortCard>();
                    }
                    groupCards.Add(card);
                    // Cards matched from the top-level pool are recorded, so FindSort skips them
                    // as group pivots later.
                    if (length == totalCardCount)
                    {
                        checkedForGroup.Add(card);
                    }
                }
            }
            int groupCardsLength;
            // No group is possible here; if melds were already chosen, the current pool is scored
            // as it stands.
            if (groupCards == null || (groupCardsLength = groupCards.Count) < 2)
            {
                if (currentSets.Count > 0)
                {
                    CheckDeadwood(cards, currentSets);
                }
                return;
            }
            groupCards.Insert(0, pivotCard);
            groupCardsLength++;
            var remainingCards = new AutoSortCard[length - groupCardsLength];
            int j = 0;
            for (int i = 0; i < length; i++)
            {
                AutoSortCard card = cards[i];
                // Every card of the pivot's rank went into the group, so the pool keeps only the
                // other ranks.
                if (card.rank != pivotCard.rank)
                {
                    remainingCards[j] = card;
                    j++;
                }
            }
            // Each branch gets a new list, so sibling branches do not share melds.
            var newCurrentSets = new List<AutoSortSet>(currentSets)
            {
                new AutoSortSet
                {
                    type = Set.Type.GROUP,
                    cards = groupCards
                }
            };
            FindSort(remainingCards, newCurrentSets);
            if (groupCardsLength < 4)
            {
                return;
            }
            // Each three-card subset of a four-card group is also tried, with the dropped card
            // returned to the pool. Example: with 5♥ 6♥ in the pool, dropping 7♥ from four 7s lets
            // 5♥ 6♥ 7♥ form.
            for (int i = 0; i < groupCardsLength; i++)
            {
                AutoSortCard removedCard = groupCards[i];
                var newGroupCards = new List<AutoSortCard>(groupCardsLength - 1);
                for (int k = 0; k < groupCardsLength; k++)
                {
                    if (i != k)
                    {
                        newGroupCards.Add(groupCards[k]);
                    }
                }
                int remainingCardsLength = remainingCards.Length;
                var newRemainingCards = new AutoSortCard[remainingCardsLength + 1];
                remainingCards.CopyTo(newRemainingCards, 0);
                newRemainingCards[remainingCardsLength] = removedCard;
                newCurrentSets = new List<AutoSortSet>(currentSets)
                {
                    new AutoSortSet
                    {
                        type = Set.Type.GROUP,
                        cards = newGroupCards
                    }
                };
                FindSort(newRemainingCards, newCurrentSets);
            }
        }

        /// <summary>
        /// Only the full unbroken stretch of the pivot's suit through the pivot is tried, not
        /// shorter parts of it.
        /// </summary>
        private void FindEligibleSetsForRun(AutoSortCard[] cards, AutoSortCard pivotCard, List<AutoSortSet> currentSets)
        {
            if (bestDeadwood == 0)
            {
                return;
            }
            // Cleared slots hold the default suit, which the loops below read as empty.
            System.Array.Clear(sameSuit, 0, sameSuitCardCount);
            int length = cards.Length;
            for (int i = 0; i < length; i++)
            {
                AutoSortCard card = cards[i];
                if (card.suit == pivotCard.suit)
                {
                    // Rank r goes to slot r - 1, so ranks run from 1 to 13.
                    sameSuit[(int)card.rank - 1] = card;
                }
            }
            List<AutoSortCard> setCards = null;
            // The slot whose index equals the pivot's rank holds the next higher rank; the walk
            // goes up until the first gap.
            for (int i = (int)pivotCard.rank; i < sameSuitCardCount; i++)
            {
                AutoSortCard card = sameSuit[i];
                if (card.suit == default(SuitType))
                {
                    break;
                }
                if (setCards == null)
                {
                    setCards = new List<AutoSortCard>();
                }
                setCards.Add(card);
                if (length == totalCardCount)
                {
                    checkedForRun.Add(card);
                }
            }
            int offset = 0;
            // Slot rank - 2 holds the next lower rank; the walk goes down to the first gap,
            // inserting at the front to keep ascending order, and offset counts these cards.
            for (int i = (int)pivotCard.rank - 2; i >= 0; i--)
            {
                AutoSortCard card = sameSuit[i];
                if (card.suit == default(SuitType))
                {
                    break;
                }
                if (setCards == null)
                {
                    setCards = new List<AutoSortCard>();
                }
                setCards.Insert(0, card);
                offset++;
                if (length == totalCardCount)
                {
                    checkedForRun.Add(card);
                }
            }
            int cardsLength;
            // At least two neighbours are needed, so every run has three or more cards.
            if (setCards == null || (cardsLength = setCards.Count) < 2)
            {
                if (currentSets.Count > 0)
                {
                    CheckDeadwood(cards, currentSets);
                }
                return;
            }
            // Example: pivot 5♠ with 3♠ 4♠ 6♠ gives [3♠ 4♠ 6♠] with offset 2, and inserting at 2
            // gives 3♠ 4♠ 5♠ 6♠.
            setCards.Insert(offset, pivotCard);
            cardsLength++;
            // The pool keeps every card whose rank and suit pair is not in the run.
            var remainingCards = new AutoSortCard[length - cardsLength];
            int j = 0;
            for (int l = 0; l < length; l++)
            {
                AutoSortCard card = cards[l];
                bool isPartOfTheRun = false;
                for (int k = 0; k < cardsLength; k++)
                {
                    AutoSortCard setCard = setCards[k];
                    if (card.rank == setCard.rank && card.suit == setCard.suit)
                    {
                        isPartOfTheRun = true;
                        break;
                    }
                }
                if (!isPartOfTheRun)
                {
                    remainingCards[j] = card;
                    j++;
                }
            }
            var newCurrentSets = new List<AutoSortSet>(currentSets)
            {
                new AutoSortSet
                {
                    type = Set.Type.RUN,
                    cards = setCards
                }
            };
            FindSort(remainingCards, newCurrentSets);
        }

        /// <summary>
        /// Sorts by suit, then rank, pulls runs to the front, and then looks for groups only among
        /// the rest, where only same-rank cards that sit next to each other in suit order can form
        /// one.
        /// </summary>
        public void RunSort(Card[] cards, CardSorter cardSorter)
        {
            System.Array.Sort(cards, bySuitComparer);
            var sets = new List<Set>();
            var start = FindSet(Set.Type.RUN, cards, sets, 0);
            FindSet(Set.Type.GROUP, cards, sets, start);
            if (cardSorter != null)
            {
                cardSorter.SetBestSets(sets);
            }
        }

        /// <summary>
        /// Runs are pulled out in suit order, the rest is re-sorted by rank so groups sit together,
        /// and the leftovers go back into suit order.
        /// </summary>
        public void RunSortWithGroup(Card[] cards, CardSorter cardSorter)
        {
            var sets = new List<Set>();
            var total = cards.Length;
            System.Array.Sort(cards, bySuitComparer);
            var start = FindSet(Set.Type.RUN, cards, sets, 0);
            // The sorts cover only the part after start, so sets already moved to the front stay
            // in place.
            System.Array.Sort(cards, start, total - start, byRankComparer);
            start = FindSet(Set.Type.GROUP, cards, sets, start);
            System.Array.Sort(cards, start, total - start, bySuitComparer);
            if (cardSorter != null)
            {
                cardSorter.SetBestSets(sets);
            }
        }

        /// <summary>
        /// Sorts by rank, pulls groups out first, then runs among the rest, where only same-suit
        /// sequences that sit next to each other in rank order can form one.
        /// </summary>
        public void GroupSort(Card[] cards, CardSorter cardSorter)
        {
            System.Array.Sort(cards, byRankComparer);
            var sets = new List<Set>();
            var start = FindSet(Set.Type.GROUP, cards, sets, 0);
            FindSet(Set.Type.RUN, cards, sets, start);
            if (cardSorter != null)
            {
                cardSorter.SetBestSets(sets);
            }
        }
        
        /// <summary>
        /// Groups are pulled out in rank order, the rest is re-sorted by suit to find runs, and the
        /// leftovers go back into rank order.
        /// </summary>
        public void GroupSortWithRun(Card[] cards, CardSorter cardSorter)
        {
            var sets = new List<Set>();
            var total = cards.Length;
            System.Array.Sort(cards, byRankComparer);
            var start = FindSet(Set.Type.GROUP, cards, sets, 0);
            System.Array.Sort(cards, start, total - start, bySuitComparer);
            start = FindSet(Set.Type.RUN, cards, sets, start);
            System.Array.Sort(cards, start, total - start, byRankComparer);
            if (cardSorter != null)
            {
                cardSorter.SetBestSets(sets);
            }
        }

        /// <summary>
        /// Returns the index just past the last set moved to the front, which callers use as the
        /// starting point of the next pass.
        /// </summary>
        private int FindSet(Set.Type setType, Card[] cards, List<Set> setList, int startIndex)
        {
            var totalCards = cards.Length;
            int i;
            var start = startIndex;
            // A run card needs the first card's suit and a rank equal to the first rank plus the
            // chain length, as in 5♠ 6♠ 7♠; a group card needs only the same rank; null never
            // matches.
            System.Func<Card, Card, int, bool> isPartOfSet = (pivotCard, tempCard, setCardCount) =>
            setType == Set.Type.RUN ?
            tempCard != null && pivotCard.Suit == tempCard.Suit &&
            (int)pivotCard.Rank + setCardCount == (int)tempCard.Rank :
            tempCard != null && pivotCard.Rank == tempCard.Rank;

            for (i = startIndex; i < totalCards; i++)
            {
                var firstCard = cards[i];
                if (firstCard == null)
                {
                    continue;
                }
                var initialIndex = i;
                var setCardCount = 1;
                for (int j = i + 1; j < totalCards; j++)
                {
                    var tempCard = cards[j];
                    // i follows the last matched card, so the outer loop resumes right after the
                    // chain.
                    if (isPartOfSet(firstCard, tempCard, setCardCount))
                    {
                        i = j;
                        setCardCount++;
                    }
                    // A chain of three or more is recorded once it stops growing at j, or when the
                    // last card extends it.
                    if (setCardCount >= 3 && !(i == j && j != totalCards - 1))
                    {
                        // The array has 11 slots, and the unused ones stay null.
                        var setCards = new Card[11];
                        var setCardsIndex = 0;
                        for (int k = initialIndex; k < initialIndex + setCardCount; k++)
                        {
                            setCards[setCardsIndex] = cards[k];
                            setCardsIndex++;
                        }
                        // Cards between start and the set shift right by the set's length.
                        // Example: start 0 with [X, Y, 5♠, 6♠, 7♠] becomes [5♠, 6♠, 7♠, X, Y], and
                        // start becomes 3.
                        if (initialIndex > start)
                        {
                            for (int k = initialIndex - 1; k >= start; k--)
                            {
                                cards[k + setCardCount] = cards[k];
                            }
                            setCardsIndex = 0;
                            for (int k = start + setCardCount, n = start; n < k; n++)
                            {
                                cards[n] = setCards[setCardsIndex];
                                setCardsIndex++;
                                start++;
                            }
                        }
                        else
                        {
                            // The set already begins at start, so only start moves past it.
                            start = initialIndex + setCardCount;
                        }
                        var setToAdd = new Set
                            {
                                cards = setCards,
                                type = setType
                            };
                        setList.Add(setToAdd);
                    }
                    // A card that does not match ends this chain.
                    if (i != j)
                    {
                        break;
                    }
                }
            }
            return start;
        }

        /// <summary>
        /// Holds the rank and suit of a card used during the search, so the search never touches
        /// the caller's Card objects.
        /// </summary>
        private struct AutoSortCard
        {
            public readonly RankType rank;
            public readonly SuitType suit;

            public AutoSortCard(Card card)
            {
                rank = card.Rank;
                suit = card.Suit;
            }
        }

        /// <summary>
        /// Orders by suit and then rank, with nulls after all cards.
        /// </summary>
        private class BySuit : IComparer<Card>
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
                if (x.Suit == y.Suit)
                {
                    return (int)x.Rank - (int)y.Rank;
                }
                return (int)x.Suit - (int)y.Suit;
            }
        }

        /// <summary>
        /// Orders by rank and then suit, with nulls after all cards.
        /// </summary>
        private class ByRank : IComparer<Card>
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
                    return (int)x.Suit - (int)y.Suit;
                }
                return (int)x.Rank - (int)y.Rank;
            }
        }

        /// <summary>
        /// Orders the leftover search cards by rank and then suit.
        /// </summary>
        private class AutoSortCardByRank : IComparer<AutoSortCard>
        {
            public int Compare(AutoSortCard x, AutoSortCard y)
            {
                if (x.rank == y.rank)
                {
                    return (int)x.suit - (int)y.suit;
                }
                return (int)x.rank - (int)y.rank;
            }
        }

        /// <summary>
        /// Holds one meld found by the search, with its cards kept in the order it was built.
        /// </summary>
        private struct AutoSortSet
        {
            public Set.Type type;
            public List<AutoSortCard> cards;
        }
    }
}
