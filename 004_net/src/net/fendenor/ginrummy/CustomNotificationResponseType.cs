/*
 * UNKNOWN is declared first, so an unset value reads as UNKNOWN.
 */
namespace net.fendenor.ginrummy
{
    public enum CustomNotificationResponseType
    {
        UNKNOWN,
        PREPARED_HAND,
        RESTART_MESSAGE
    }
}
