/*
 * Declares closing a slider and asking whether it is open.
 */
namespace net.fendenor.ginrummy
{
    public interface ITopSlider
    {
        void Close();
        bool isSliderOpen();
    }
}
