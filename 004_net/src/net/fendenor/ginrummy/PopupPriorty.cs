/*
 * Three priorities, with Normal at 0; IPopup.Priority is of this type.
 */
namespace net.fendenor.ginrummy
{
    public enum PopupPriorty
    {
        Normal,
        High,
        ShowImmediately
    }
}
