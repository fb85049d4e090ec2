/*
 * Struct bundling an array of MeldGroup piles with two Card arrays. The constructor stores the
 * given references as they are, without copying or null checks.
 */
using net.fendenor.ginrummy.game;

namespace net.fendenor.ginrummy.meld {
    public struct UserMeldData {
        public MeldGroup[] validPiles;
        public Card[] leftCards;
        public Card[] removedCards;

        public UserMeldData(MeldGroup[] validPiles, Card[] leftCards, Card[] removedCards) {
            this.validPiles = validPiles;
            this.leftCards = leftCards;
            this.removedCards = removedCards;
        }
    }
}
