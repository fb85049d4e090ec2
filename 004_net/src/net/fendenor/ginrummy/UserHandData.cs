/*
 * Holds a serializable snapshot of a player's hand: melded piles, loose cards, removed cards and a
 * sum. ProcessUserHandData normalises the lists in place in a fixed order. It removes duplicate
 * removed cards, makes sure every removed card is also among the loose cards, drops attached cards
 * that are shared between piles, and sorts the loose cards by rank. GetUserCards then flattens
 * everything into one list of card indices.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using net.fendenor.ginrummy.game;

namespace net.fendenor.ginrummy
{
    [Serializable] public struct UserHandData
    {
        public List<CardGroupData> validPiles;
        public List<int> leftCards;
        public List<int> removedCards;
        public int sum;
        /// <summary>
        /// Piles of this sequence type are never used as the source in
        /// RemoveAttachedCardIfNecessary.
        /// </summary>
        private const int SEQUENCE_TYPE_SET = 0;
        
        public UserHandData(List<CardGroupData> validPiles, List<int> leftCards, List<int> removedCards, int sum)
        {
            this.validPiles = validPiles;
            this.leftCards = leftCards;
            this.removedCards = removedCards;
            this.sum = sum;
        }

        /// <summary>
        /// The order is: the cards of each pile that are not attached to it, then loose cards that
        /// are not removed, then the removed cards, so each removed card shows up at the end.
        /// </summary>
        public List<int> GetUserCards()
        {
            var userCards = new List<int>(10);
            
            foreach (CardGroupData group in validPiles)
            {
                userCards.AddRange(group.cards.Where(i=> !group.attachedCards.Contains(i)).ToArray());
            }

            // A lambda inside a struct method cannot read the struct's own fields, so the list is
            // copied to a local first.
            List<int> removed = removedCards;
            
            userCards.AddRange(leftCards.Where(i => !removed.Contains(i)).ToArray());
            
            userCards.AddRange(removedCards);
            
            return userCards;
        }
        
        public void ProcessUserHandData()
        {
            RemoveDuplicatedOnesInRemovedCards();
            AddRemovedCardIfNecessary();
            RemoveAttachedCardIfNecessary();
            // Card indices are compared by rank through CardModel.IndexToRank, and List.Sort is
            // not stable, so cards of equal rank may come in any order.
            leftCards.Sort((x, y) => CardModel.IndexToRank(x) - CardModel.IndexToRank(y));
        }

        private void AddRemovedCardIfNecessary()
        {
            foreach (var removedCard in removedCards)
            {
                if (leftCards.Contains(removedCard) == false)
                    leftCards.Add(removedCard);
            }
        }

        /// <summary>
        /// For each pile that is not a set, each of its attached cards is removed from both the
        /// attached list and the card list of every other pile that also has it attached.
        /// </summary>
        private void RemoveAttachedCardIfNecessary()
        {
            for (int x = 0; x < validPiles.Count; x++)
            {
                CardGroupData card1 = validPiles[x];
                if (card1.sequenceType == SEQUENCE_TYPE_SET)
                    continue;

                foreach (var attachCard in card1.attachedCards)
                {
                    for (var y = 0; y < validPiles.Count; y++)
                    {
                        if (x == y)
                            continue;
                        
                        var currentCard = validPiles[y];

                        if (currentCard.attachedCards.Contains(attachCard))
                        {
                            currentCard.attachedCards.Remove(attachCard);
                            currentCard.cards.Remove(attachCard);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// The list is sorted so that equal values sit next to each other, then each value keeps
        /// one copy. Example: [5, 3, 5] becomes [3, 5, 5] and then [3, 5].
        /// </summary>
        private void RemoveDuplicatedOnesInRemovedCards()
        {
            removedCards.Sort();

            int i = 0;
            while (i < removedCards.Count - 1)
            {
                if (removedCards[i] == removedCards[i + 1])
                    removedCards.RemoveAt(i);
                else
                    i++;
            }
        }
    }
}  
