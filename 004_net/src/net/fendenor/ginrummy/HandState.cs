/*
 * Two hand states; STABLE is 0, so a new HandState reads as STABLE.
 */
namespace net.fendenor.ginrummy
{
    public enum HandState
    {
        STABLE,
        MOVING,
    };
}
