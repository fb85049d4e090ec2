/*
 * Five gesture animation kinds; None is 0 and therefore the default.
 */
namespace net.fendenor.ginrummy
{
    public enum AnimationType
    {
        None,
        Tap,
        SwipeDown,
        SwipeUp,
        SwipeHorizontally
    }
}
