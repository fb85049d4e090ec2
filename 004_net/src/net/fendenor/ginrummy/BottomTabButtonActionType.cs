/*
 * Three bottom tab actions: SendChips (0), Join (1) and Invite (2).
 */
namespace net.fendenor.ginrummy
{
    public enum BottomTabButtonActionType
    {
        SendChips,
        Join,
        Invite
    }
}
