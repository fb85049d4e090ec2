/*
 * Pairs a layout index with a raw index; MeldGroup.attachedCards holds these.
 */
namespace net.fendenor.ginrummy.meld
{
    public struct AttachedCard
    {
        public int layoutIndex;
        public int rawIndex;
    }
}
