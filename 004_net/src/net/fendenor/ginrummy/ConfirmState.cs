/*
 * Single value, so JackpotDontAskAgainState is also the type's default.
 */
namespace net.fendenor.ginrummy
{
    public enum ConfirmState
    {
        JackpotDontAskAgainState
    }
}
