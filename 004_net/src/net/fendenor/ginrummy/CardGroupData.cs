/*
 * Serializable value holding one card group as integer card indices, the cards attached to it and
 * an integer sequence type.
 */
using System.Collections.Generic;

namespace net.fendenor.ginrummy
{
    [System.Serializable]
    public struct CardGroupData
    {
        public List<int> cards;
        public List<int> attachedCards;
        public int sequenceType;
        public CardGroupData(List<int> cards, List<int> attachedCards, int sequenceType)
        {
            this.cards = cards;
            this.attachedCards = attachedCards;
            this.sequenceType = sequenceType;
        }
    }
}
