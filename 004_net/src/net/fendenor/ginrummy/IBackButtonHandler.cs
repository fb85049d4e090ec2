/*
 * Declares the single back-button hook; IPopup and IBuyCoinsTemplate both extend it.
 */
namespace net.fendenor.ginrummy
{
    public interface IBackButtonHandler
    {
        void HandleBackButton();
    }
}
