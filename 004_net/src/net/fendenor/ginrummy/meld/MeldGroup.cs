/*
 * One meld: its group cards, its attached cards, and its Set.Type.
 */
namespace net.fendenor.ginrummy.meld
{
    using net.fendenor.ginrummy.game;

    public struct MeldGroup
    {
        public Card[] groupCards;
        public AttachedCard[] attachedCards;
        public Set.Type type;
    }
}
