/*
 * Two transition styles; Curtain is 0 and therefore the default.
 */
namespace net.fendenor.ginrummy
{
    public enum TransitionType
    {
        Curtain,
        Coins
    }
}
