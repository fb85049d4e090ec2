/*
 * Playing-card model that converts between a raw card index and rank plus suit, and sorts card
 * arrays. Indices run 1 to 52 in blocks of thirteen per suit, spade, diamond, heart, club, with
 * rank 1 to 13 inside each block. Run orders by suit and then by rank within each suit; Group
 * orders by rank alone. Both sort in place from an offset, and the nested comparers push nulls to
 * the end.
 */
using net.fendenor.gaminglib.card;

namespace net.fendenor.ginrummy.game
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using UnityEngine;

    public class CardModel
    {
        public RankType Rank { get; set; }
        public SuitType Suit { get; set; }
        public HighlightType Highlight { get; set; }
        public int RawIndex { get; set; }

        private static BySuit suitComparer = new BySuit();
        private static ByRank rankComparer = new ByRank();

        public CardModel()
        {
        }
        
        /// <summary>
        /// Resets Highlight to NORMAL, so re-initialising a reused model clears any highlight.
        /// </summary>
        public void Initialize(int rawIndex)
        {
            RawIndex = rawIndex;
            Rank = IndexToRank(RawIndex);
            Suit = IndexToSuit(RawIndex);
            Highlight = HighlightType.NORMAL;
        }

        public void Initialize(RankType rank, SuitType suit)
        {
            RawIndex = RankSuitToIndex(rank, suit);
            Rank = rank;
            Suit = suit;
            Highlight = HighlightType.NORMAL;
        }

        /// <summary>
        /// Blocks of thirteen: 1-13 spade, 14-26 diamond, 27-39 heart, 40-52 club. Indices from 53
        /// up fall through to HEART, while 0 still yields SPADE because C# division truncates (-1 /
        /// 13 = 0).
        /// </summary>
        public static SuitType IndexToSuit(int index)
        {
            switch ((index - 1) / 13)
            {
                case 0:
                    return SuitType.SPADE;
                case 1:
                    return SuitType.DIAMOND;
                case 2:
                    return SuitType.HEART;
                case 3:
                    return SuitType.CLUB;
            }
            return SuitType.HEART;
        }

        /// <summary>
        /// Rank is the position inside a block of thirteen, with the last card mapped to 13 instead
        /// of 0: 27 gives 27 % 13 = 1, 26 gives 0 and so 13.
        /// </summary>
        public static RankType IndexToRank(int index)
        {
            int rank = index % 13;
            if (rank == 0)
            {
                rank = 13;
            }
            return (RankType)rank;
        }

        /// <summary>
        /// Inverse of the two methods above for indices 1 to 52: HEART with rank 1 gives 2 * 13 + 1
        /// = 27. An unknown suit keeps bias -1, giving a number at or below zero for ranks up to
        /// 13.
        /// </summary>
        public static int RankSuitToIndex(RankType rank, SuitType suit)
        {
            int bias = -1;
            switch (suit)
            {
                case SuitType.SPADE:
                    bias = 0;
                    break;
                case SuitType.DIAMOND:
                    bias = 1;
                    break;
                case SuitType.HEART:
                    bias = 2;
                    break;
                case SuitType.CLUB:
                    bias = 3;
                    break;
                default:
                    bias = -1;
                    break;
            }

            return (bias * 13) + (int)rank;
        }

        /// <summary>
        /// SortBySuit makes each suit a contiguous block, so one pass per suit finds the block's
        /// first index and length; that slice is copied out, sorted by rank and written back. The
        /// loop covers the suit values from CLUB's number to HEART's, and nulls, already moved to
        /// the end, are skipped when counting.
        /// </summary>
        public static void Run(ref CardModel[] models, int offset)
        {
            SortBySuit(models, offset);
            for (int i = (int) SuitType.CLUB; i < (int) SuitType.HEART + 1; i++)
            {
                int suitCount = 0;
                int offsetIndex = 0;

                for (int index = offset; index < models.Length; index++)
                {
                    if (models[index] == null) continue;
                    if ((int) models[index].Suit == i)
                    {
                        if (suitCount == 0)
                        {
                            offsetIndex = index;
                        }
                        suitCount++;
                    }
                }

                if (suitCount == 0) continue;
                CardModel[] suitCards = new CardModel[suitCount];
                // Relies on the block being contiguous: starting at offsetIndex, exactly suitCount
                // cards of suit i follow.
                Array.Copy(models, offsetIndex, suitCards, 0, suitCount);
                SortByRank(suitCards, 0);
                for (int j = 0; j < suitCount; j++)
                {
                    models[j + offsetIndex] = suitCards[j];
                }
            }
        }

        /// <summary>
        /// Array.Sort is not stable, so cards of equal rank may end up in any suit order.
        /// </summary>
        public static void Group(ref CardModel[] models, int offset)
        {
            SortByRank(models, offset);
        }

        private static void SortBySuit(CardModel[] array, int offset = 0)
        {
            Array.Sort(array, offset, array.Length-offset,  suitComparer);
        }

        private static void SortByRank(CardModel[] array, int offset = 0)
        {
            Array.Sort(array, offset, array.Length-offset,  rankComparer);
        }

        public override string ToString()
        {
            string RankString = Rank.ToString();
            string SuitString = string.Empty;
            switch(Suit)
            {
                case SuitType.CLUB:
                    SuitString = "\u2663";
                    break;
                case SuitType.DIAMOND:
                    SuitString = "\u2666";
                    break;
                case SuitType.SPADE:
                    SuitString = "\u2660";
                    break;
                case SuitType.HEART:
                    SuitString = "\u2665";
                    break;
            }

            return string.Format("{0}{1} index: {2}", RankString, SuitString, RawIndex);
        }

        public class BySuit : IComparer<CardModel>
        {
            public BySuit()
            {
            }
            /// <summary>
            /// Nulls compare greater than any card, so sorting moves them after all cards;
            /// otherwise the enum difference orders by suit value.
            /// </summary>
            public int Compare(CardModel x, CardModel y)
            {
                if (x == null)
                {
                    return (y == null) ? 0 : 1;
                }
                if (y == null)
                {
                    return -1;
                }
                return (x.Suit - y.Suit);
            }
        }

        public class ByRank : IComparer<CardModel>
        {
            public ByRank()
            {
            }
            public int Compare(CardModel x, CardModel y)
            {
                if (x == null)
                {
                    return (y == null) ? 0 : 1;
                }
                if (y == null)
                {
                    return -1;
                }
                return (x.Rank - y.Rank);
            }
        }
        
        public enum HighlightType
        {
            NORMAL,
            DARK,
            YELLOW,
            BLUE,
            GREEN
        }
    }
}
