/*
 * Pools a fixed set of Card objects for showing the opponent's cards by raw index. Reset must run
 * before GetCard, because it creates the idle flags, marks every card free and parks each one at
 * this object's origin. GetCard then returns a card that already holds the index, or claims the
 * first free one.
 */
using System;
using net.fendenor.ginrummy.game;
using UnityEngine;

namespace net.fendenor.ginrummy.meld
{
    public class OpponentCards : MonoBehaviour
    {
        public Card[] cards;

        private bool[] idle;

        public void Reset()
        {
            idle = new bool[cards.Length];
            for (int i = 0; i < cards.Length; i++)
            {
                idle[i] = true;
            }
            for (int i = 0; i < cards.Length; i++)
            {
                cards[i].model.RawIndex = 0;
                cards[i].transform.SetParent(transform);
                cards[i].transform.localPosition = Vector3.zero;
                cards[i].transform.localEulerAngles = Vector3.zero;
            }
        }

        /// <summary>
        /// Returns null when no card matches the index and every pooled card is already taken.
        /// </summary>
        public Card GetCard(int rawIndex)
        {
            Card c = Array.Find(cards, delegate (Card card)
            {
                return card.RawIndex.Equals(rawIndex);
            });
            if (c == null)
            {
                for (int i = 0; i < cards.Length; i++)
                {
                    if (cards[i] != null && idle[i])
                    {
                        idle[i] = false;
                        cards[i].Initialize(rawIndex);
                        return cards[i];
                    }
                }
                return null;
            }
            return c;
        }
    }
}
