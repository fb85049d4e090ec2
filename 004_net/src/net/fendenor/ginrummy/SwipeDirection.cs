namespace net.fendenor.ginrummy
{
    public enum SwipeDirection
    {
        left,
        right
    }
}
