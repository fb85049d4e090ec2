/*
 * Ban categories with explicit codes 90 to 93.
 */
namespace net.fendenor.ginrummy.util
{
    public enum BanType
    {
        CHAT = 90,
        PROFILE_PICTURE = 91,
        NAME = 92,
        CHEAT = 93
    }
}
