using System;
using System.Linq;
using net.fendenor.ginrummy.game;
using UnityEngine;
using Xunit;

namespace GinRummy.Tests
{
    /// <summary>
    /// The card rules that the hand, the knock button and the auto sort rest on: melds (runs of a
    /// suit, groups of a rank), the arrangement with the least deadwood, and the spare card a knock
    /// may throw from a long meld. Cards are 1..52 in blocks of 13: spades, diamonds, hearts, clubs.
    /// </summary>
    public class CardRulesTests : IDisposable
    {
        public void Dispose()
        {
            StandInPlayerLoop.Reset();
        }

        private static Card[] Cards(params int[] rawIndices)
        {
            return rawIndices.Select(raw =>
            {
                Card card = new GameObject("Card " + raw).AddComponent<Card>();
                card.model.Initialize(raw);
                return card;
            }).ToArray();
        }

        private static int Deadwood(Card[] cards, CardSorter sorter)
        {
            return cards.Where(c => sorter.GetSetType(c) == Set.Type.NONE).Sum(c => c.Value);
        }

        [Fact]
        public void AutoSortKeepsTheMeldsThatLeaveTheLeastDeadwood()
        {
            // Gin: A-2-3 of spades, three sevens, 10-J-Q-K of spades.
            AutoSorter sorter = new AutoSorter();
            CardSorter sets = new CardSorter();
            Card[] gin = Cards(1, 2, 3, 20, 33, 46, 10, 11, 12, 13);
            sorter.SortCards(gin, sets);
            Assert.Equal(0, sorter.bestDeadwood);
            Assert.Equal(3, sets.GetSetCount());

            // The seven of spades fits the 5-6-7 run or the group of sevens; the group leaves
            // 5+6+Q+K = 31 against 7+7+Q+K = 34 for the run.
            sets = new CardSorter();
            Card[] overlap = Cards(5, 6, 7, 33, 20, 52, 25);
            sorter.SortCards(overlap, sets);
            Assert.Equal(31, sorter.bestDeadwood);
            Assert.Equal(31, Deadwood(overlap, sets));
            Assert.Equal(Set.Type.GROUP, sets.GetSetType(overlap.Single(c => c.RawIndex == 7)));

            // An ace is low only: Q-K-A of spades is no run, A-2-3 of hearts is.
            sets = new CardSorter();
            Card[] aces = Cards(12, 13, 1, 27, 28, 29);
            sorter.SortCards(aces, sets);
            Assert.Equal(21, sorter.bestDeadwood);
            Assert.Equal(Set.Type.RUN, sets.GetSetType(aces.Single(c => c.RawIndex == 28)));
            Assert.Equal(Set.Type.NONE, sets.GetSetType(aces.Single(c => c.RawIndex == 13)));
        }

        [Fact]
        public void ManualSortsFindRunsAndGroupsAndAKnockTakesTheHighEndOfALongMeld()
        {
            // Run sort puts 4-5-6-7 of hearts first; the eights of spades, diamonds and clubs
            // group; the two of clubs is left over.
            AutoSorter sorter = new AutoSorter();
            CardSorter sets = new CardSorter();
            Card[] cards = Cards(41, 30, 31, 32, 33, 8, 21, 47);
            sorter.RunSortWithGroup(cards, sets);
            Assert.Equal(new[] { 30, 31, 32, 33 }, cards.Take(4).Select(c => c.RawIndex));
            Assert.Equal(2, sets.GetSetCount());
            Assert.Equal(Set.Type.GROUP, sets.GetSetType(cards.Single(c => c.RawIndex == 21)));
            Assert.Equal(2, Deadwood(cards, sets));

            // Only an end of a meld of four or more may go: the seven of hearts, unless it is the
            // card that may not be thrown, then the four.
            Assert.Equal(33, sets.GetSpareFromSet(0).RawIndex);
            Assert.Equal(30, sets.GetSpareFromSet(33).RawIndex);

            // Group sort takes the eights first and still finds the run.
            sets = new CardSorter();
            sorter.GroupSortWithRun(cards, sets);
            Assert.Equal(new[] { 8, 21, 47 }, cards.Take(3).Select(c => c.RawIndex).OrderBy(r => r));
            Assert.Equal(2, sets.GetSetCount());
        }
    }
}
