/*
 * Sends an invite request through the network service, using the injected uid as the request's
 * userId.
 */
using net.fendenor.gaminglib.network;
using strange.extensions.command.impl;

namespace net.fendenor.ginrummy
{
public class InviteUserRequestCommand : Command
{

    [Inject]
    public string uid { get; set; }

    [Inject]
    public INetworkService networkService { get; set; }

    override public void Execute()
    {
        InviteUserRequest inviteUserRequest = new InviteUserRequest() ;
        inviteUserRequest.userId = uid;
        networkService.Send( inviteUserRequest );
    }
}
}
