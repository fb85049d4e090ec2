/*
 * Sends a request to remove the injected user id from the friends list. The local models change
 * only when RemoveFriendResponseCommand handles the reply.
 */
using strange.extensions.command.impl;
using net.fendenor.gaminglib.network;

namespace net.fendenor.ginrummy 
{
    public class RemoveFriendRequestCommand : Command 
    {
        [Inject]
		public string userId {get; set;}

		[Inject]
		public INetworkService networkService { get; set; }

        public override void Execute()
		{
		    RemoveFriendRequest request = new RemoveFriendRequest();
		    request.userId = userId;
		    networkService.Send(request);
		}
	}
}
