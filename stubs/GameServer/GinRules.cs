// Stand-in of the game's server (not the game's own code): the rules of gin rummy that the server
// side computes (melds, deadwood, layoffs, scores), as the client leaves them to the server.
using System;
using System.Collections.Generic;
using System.Linq;

namespace GinRummy.GameServer
{
    /// <summary>A set (same rank) or a run (same suit, consecutive ranks); cards 1..52.</summary>
    public class Meld
    {
        public List<int> Cards = new List<int>();
        public List<int> Attached = new List<int>();
        public bool IsRun;
    }

    public class Arrangement
    {
        public List<Meld> Melds = new List<Meld>();
        public List<int> Deadwood = new List<int>();
        public int DeadwoodValue;
    }

    /// <summary>
    /// Card index = suit * 13 + rank, rank 1 (ace) .. 13 (king), as the client's CardModel reads it.
    /// </summary>
    public static class GinRules
    {
        public const int KnockLimit = 10;
        public const int GinBonus = 25;
        public const int UndercutBonus = 25;
        public const int HandSize = 10;

        public static int Rank(int card) { return (card - 1) % 13 + 1; }
        public static int Suit(int card) { return (card - 1) / 13; }
        public static int Value(int card) { return Math.Min(Rank(card), 10); }

        public static List<int> ShuffledDeck(Random random)
        {
            List<int> deck = Enumerable.Range(1, 52).ToList();
            for (int i = deck.Count - 1; i > 0; i--)
            {
                int j = random.Next(i + 1);
                int t = deck[i];
                deck[i] = deck[j];
                deck[j] = t;
            }
            return deck;
        }

        /// <summary>The arrangement of the cards into melds with the least deadwood.</summary>
        public static Arrangement Best(IList<int> cards)
        {
            List<int> hand = cards.ToList();
            List<KeyValuePair<int, bool>> candidates = new List<KeyValuePair<int, bool>>();
            foreach (KeyValuePair<int, bool> meld in CandidateMelds(hand))
            {
                candidates.Add(meld);
            }
            int bestMask = 0;
            int bestValue = int.MaxValue;
            List<int> bestChoice = new List<int>();
            Search(hand, candidates, 0, 0, new List<int>(), ref bestValue, ref bestMask, ref bestChoice);

            Arrangement result = new Arrangement();
            foreach (int index in bestChoice)
            {
                Meld meld = new Meld();
                meld.IsRun = candidates[index].Value;
                for (int i = 0; i < hand.Count; i++)
                {
                    if ((candidates[index].Key & (1 << i)) != 0)
                    {
                        meld.Cards.Add(hand[i]);
                    }
                }
                meld.Cards.Sort((a, b) => Rank(a) - Rank(b));
                result.Melds.Add(meld);
            }
            for (int i = 0; i < hand.Count; i++)
            {
                if ((bestMask & (1 << i)) == 0)
                {
                    result.Deadwood.Add(hand[i]);
                }
            }
            result.DeadwoodValue = result.Deadwood.Sum(Value);
            return result;
        }

        public static int DeadwoodOf(IList<int> cards)
        {
            return Best(cards).DeadwoodValue;
        }

        /// <summary>Candidate melds as (bit mask over the hand's positions, is run).</summary>
        private static IEnumerable<KeyValuePair<int, bool>> CandidateMelds(List<int> hand)
        {
            for (int rank = 1; rank <= 13; rank++)
            {
                List<int> positions = new List<int>();
                for (int i = 0; i < hand.Count; i++)
                {
                    if (Rank(hand[i]) == rank)
                    {
                        positions.Add(i);
                    }
                }
                if (positions.Count < 3)
                {
                    continue;
                }
                int all = positions.Aggregate(0, (mask, p) => mask | (1 << p));
                if (positions.Count == 4)
                {
                    yield return new KeyValuePair<int, bool>(all, false);
                    foreach (int p in positions)
                    {
                        yield return new KeyValuePair<int, bool>(all & ~(1 << p), false);
                    }
                }
                else
                {
                    yield return new KeyValuePair<int, bool>(all, false);
                }
            }
            for (int suit = 0; suit < 4; suit++)
            {
                int[] byRank = new int[15];
                for (int r = 0; r < byRank.Length; r++)
                {
                    byRank[r] = -1;
                }
                for (int i = 0; i < hand.Count; i++)
                {
                    if (Suit(hand[i]) == suit)
                    {
                        byRank[Rank(hand[i])] = i;
                    }
                }
                for (int start = 1; start <= 11; start++)
                {
                    int mask = 0;
                    for (int r = start; r <= 13 && byRank[r] >= 0; r++)
                    {
                        mask |= 1 << byRank[r];
                        if (r - start >= 2)
                        {
                            yield return new KeyValuePair<int, bool>(mask, true);
                        }
                    }
                }
            }
        }

        private static void Search(List<int> hand, List<KeyValuePair<int, bool>> candidates, int from, int used,
            List<int> chosen, ref int bestValue, ref int bestMask, ref List<int> bestChoice)
        {
            int value = 0;
            for (int i = 0; i < hand.Count; i++)
            {
                if ((used & (1 << i)) == 0)
                {
                    value += Value(hand[i]);
                }
            }
            if (value < bestValue)
            {
                bestValue = value;
                bestMask = used;
                bestChoice = new List<int>(chosen);
            }
            for (int c = from; c < candidates.Count; c++)
            {
                if ((candidates[c].Key & used) != 0)
                {
                    continue;
                }
                chosen.Add(c);
                Search(hand, candidates, c + 1, used | candidates[c].Key, chosen, ref bestValue, ref bestMask, ref bestChoice);
                chosen.RemoveAt(chosen.Count - 1);
            }
        }

        /// <summary>
        /// Lays the defender's deadwood off onto the knocker's melds, as long as a card fits;
        /// returns the cards laid off (they are added to the melds as attached cards).
        /// </summary>
        public static List<int> LayOff(List<Meld> knockerMelds, List<int> defenderDeadwood)
        {
            List<int> laidOff = new List<int>();
            bool changed = true;
            while (changed)
            {
                changed = false;
                foreach (int card in defenderDeadwood.ToList())
                {
                    if (laidOff.Contains(card))
                    {
                        continue;
                    }
                    foreach (Meld meld in knockerMelds)
                    {
                        if (Fits(meld, card))
                        {
                            meld.Cards.Add(card);
                            meld.Attached.Add(card);
                            meld.Cards.Sort((a, b) => Rank(a) - Rank(b));
                            laidOff.Add(card);
                            changed = true;
                            break;
                        }
                    }
                }
            }
            return laidOff;
        }

        private static bool Fits(Meld meld, int card)
        {
            if (!meld.IsRun)
            {
                return meld.Cards.Count < 4 && Rank(meld.Cards[0]) == Rank(card);
            }
            if (Suit(meld.Cards[0]) != Suit(card))
            {
                return false;
            }
            int low = meld.Cards.Min(Rank);
            int high = meld.Cards.Max(Rank);
            return Rank(card) == low - 1 || Rank(card) == high + 1;
        }

        /// <summary>
        /// The discard from an 11-card hand that leaves the least deadwood (ties: the higher card),
        /// never the excluded card (the one just taken from the pile).
        /// </summary>
        public static int BestDiscard(IList<int> hand, int excluded, out int deadwoodAfter)
        {
            int best = -1;
            deadwoodAfter = int.MaxValue;
            foreach (int card in hand)
            {
                if (card == excluded)
                {
                    continue;
                }
                List<int> rest = hand.Where(c => c != card).ToList();
                int value = DeadwoodOf(rest);
                if (value < deadwoodAfter || (value == deadwoodAfter && Value(card) > Value(best)))
                {
                    deadwoodAfter = value;
                    best = card;
                }
            }
            return best;
        }
    }
}
