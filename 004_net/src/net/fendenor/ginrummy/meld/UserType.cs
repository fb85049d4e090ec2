/*
 * Two meld sides; PLAYER is 0 and therefore the default.
 */
namespace net.fendenor.ginrummy.meld
{
    public enum UserType
    {
        PLAYER,
        OPPONENT
    }
}
