/*
 * Sends the answer to an incoming friendship request, copying the injected user id and result code
 * onto the request. A result of 0 is what IncomingFriendshipResponseCommand sends when friend
 * requests are turned off.
 */
using net.fendenor.gaminglib.network;
using strange.extensions.command.impl;

namespace net.fendenor.ginrummy
{
public class IncomingFriendshipReplyRequestCommand : Command
{
    [Inject]
    public string userId { get; set; }

    [Inject]
    public int result { get; set; }

    [Inject]
    public INetworkService networkService { get; set; }

    override public void Execute()
    {
		IncomingFriendshipReplyRequest incomingFriendshipReplyRequest = new IncomingFriendshipReplyRequest() ;
		incomingFriendshipReplyRequest.userId = userId;
		incomingFriendshipReplyRequest.result = result;
		networkService.Send( incomingFriendshipReplyRequest );
    }
}
}
