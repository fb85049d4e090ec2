/*
 * Hides the loading widget on every join-friend-table reply. The error signal is dispatched only
 * when the reply reports failure, and successful replies trigger nothing else here.
 */
using net.fendenor.gaminglib.network;
using net.fendenor.ginrummy.signals;
using strange.extensions.command.impl;

namespace net.fendenor.ginrummy
{
public class JoinFriendTableResponseCommand : Command
{
    [Inject]
    public JoinFriendTableResponse response { get; set; }

    [Inject]
    public JoinFriendTableErrorSignal errorSignal { get; set; }

    [Inject]
    public LoadingWidgetController LoadingWidgetController { get; set; }

    override public void Execute()
    {
        LoadingWidgetController.HideLoadingWidget();

        if ( !response.isSuccess() )
        {
            errorSignal.Dispatch( response );
        }
    }
}
}
