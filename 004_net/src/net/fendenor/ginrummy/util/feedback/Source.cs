/*
 * Lowercase platform names; ToString returns them exactly as written.
 */
namespace net.fendenor.ginrummy.util.feedback
{
    public enum Source
    {
        android, ios, amazon
    }
}
