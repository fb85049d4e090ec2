/*
 * Stores the sum of the response's inbox and message counts as the user's unread total and
 * dispatches that total. For example, 2 and 3 give 5.
 */
using net.fendenor.ginrummy.signals;
using strange.extensions.command.impl;

namespace net.fendenor.ginrummy
{
public class InboxCountResponseCommand : Command
{
    [Inject]
    public InboxCountResponse inboxCountResponse { get; set; }

    [Inject]
    public InboxCountSignal inboxCountSignal { get; set; }

    [Inject]
    public UserModel userModel { get; set; }

    override public void Execute()
    {
        userModel.unreadMessages = inboxCountResponse.inboxCount + inboxCountResponse.messageCount;
        inboxCountSignal.Dispatch(userModel.unreadMessages);
    }
}
}
