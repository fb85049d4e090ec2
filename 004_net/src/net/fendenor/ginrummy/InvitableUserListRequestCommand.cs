/*
 * Sends a parameterless InvitableUserListRequest through the network service and does nothing
 * further.
 */
using net.fendenor.gaminglib.network;
using strange.extensions.command.impl;

namespace net.fendenor.ginrummy
{
public class InvitableUserListRequestCommand : Command
{

    [Inject]
    public INetworkService networkService { get; set; }

    override public void Execute()
    {
        networkService.Send( new InvitableUserListRequest() );
    }
}
}
