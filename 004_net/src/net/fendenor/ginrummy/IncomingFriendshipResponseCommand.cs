/*
 * Routes an incoming friendship request. With FriendRequestOn set, the request is dispatched for
 * display. Otherwise it is answered at once with result 0 through the reply request signal, and
 * the user never sees it.
 */
using net.fendenor.ginrummy.signals;
using strange.extensions.command.impl;

namespace net.fendenor.ginrummy
{
public class IncomingFriendshipResponseCommand : Command
{
    [Inject]
    public IncomingFriendshipResponse response { get; set; }

    [Inject]
    public IncomingFriendshipSignal incomingFriendshipSignal { get; set; }

    [Inject]
    public SettingsModel settingsModel { get; set; }

    [Inject]
    public IncomingFriendshipReplyRequestSignal incomingFriendshipReplyRequestSignal { get; set; }

    override public void Execute()
    {
        if ( settingsModel.FriendRequestOn )
        {
            incomingFriendshipSignal.Dispatch( response );
        }
        else
        {
            // The numeric uid is converted to a string for the signal's first argument.
            incomingFriendshipReplyRequestSignal.Dispatch( response.user.uid.ToString() , 0 );
        }
    }
}
}
