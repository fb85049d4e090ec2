/*
 * Three account statuses; Normal is 0 and therefore the default.
 */
namespace net.fendenor.ginrummy
{
    public enum GDPRStatus
    {
        Normal,
        DeletePending,
        Suspended
    }
}
