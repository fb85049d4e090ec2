/*
 * Applies a friend's status change from the server to the matching entry in the user's friend
 * list, then dispatches the change to listeners.
 */
using strange.extensions.command.impl;

namespace net.fendenor.ginrummy
{
public class FriendStatusChangeResponseCommand : Command
{
    [Inject]
    public FriendStatusChangeResponse friendStatusChangeResponse { get; set; }

    [Inject]
    public net.fendenor.ginrummy.signals.FriendStatusChangeSignal friendStatusChangeSignal { get; set; }

    [Inject]
    public UserModel userModel { get; set; }

    override public void Execute()
    {
        // Until the friend list has arrived, the response is dropped: no friend is updated and no
        // signal is sent.
        if (userModel.IsFriendsReceived == false || userModel.friends == null)
            return;
        
        for (int i = 0, length = userModel.friends.Count; i < length; i++)
        {
            Friend friend = userModel.friends[i];
            // The numeric uid is turned into text to compare it with the response's string userId.
            // Only the first match is updated, because of the break.
            if (string.Equals(friend.uid.ToString(), friendStatusChangeResponse.userId))
            {
                friend.online = friendStatusChangeResponse.online;
                friend.isInTable = friendStatusChangeResponse.isInTable;
                friend.isInTournament = friendStatusChangeResponse.isInTournament;
                friend.isOnFire = friendStatusChangeResponse.isOnFire;
                break;
            }
        }

        // The signal fires even when no friend matched.
        friendStatusChangeSignal.Dispatch(friendStatusChangeResponse);
    }
}
}
