/*
 * Copies user type, chips and level from each invitable user onto the friend entry with the same
 * uid, then dispatches the whole response. Users with no matching friend are skipped but remain in
 * the dispatched response.
 */
using net.fendenor.ginrummy.signals;
using strange.extensions.command.impl;

namespace net.fendenor.ginrummy
{
public class InvitableUserListResponseCommand : Command
{
    [Inject]
    public InvitableUserListResponse invitableUserListResponse { get; set; }

    [Inject]
    public InvitableUserListSignal invitableUserListSignal { get; set; }

    [Inject]
    public UserModel userModel { get; set; }

    override public void Execute()
    {
        foreach (ChallengeUser cu in invitableUserListResponse.users)
        {
            // Find scans the list once per invitable user, and only the first friend with that uid
            // is updated.
            Friend friend = userModel.friends.Find(delegate(Friend f) { return f.uid == cu.uid; });
            if (friend != null)
            {
                friend.userType = cu.userType; 
                friend.chips = cu.chips;
                friend.level = cu.level;
            }
        }
        invitableUserListSignal.Dispatch(invitableUserListResponse);
    }
}
}
