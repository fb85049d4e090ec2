/*
 * Chest states; Ready is 0, so an unset ChestState reads as Ready.
 */
namespace net.fendenor.ginrummy
{
    public enum ChestState
    {
        Ready,
        Countdown,
        NotStarted
    }
}
