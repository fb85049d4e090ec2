/*
 * Declares a single Vibrate call whose delay argument defaults to zero.
 */
namespace net.fendenor.ginrummy
{

    public interface HandheldInterface
    {
        void Vibrate(float delay = 0f);
    }
}
