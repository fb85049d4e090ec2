/*
 * Sends a friend request for the injected user id, records that id in the user model's sent
 * invitations first, and then dispatches the signal that plays the send-friendship feedback.
 */
using net.fendenor.ginrummy.director;
using net.fendenor.gaminglib.network;
using net.fendenor.ginrummy.signals;
using net.fendenor.ginrummy.tournament;
using strange.extensions.command.impl;

namespace net.fendenor.ginrummy
{
    public class AddFriendRequestCommand : Command
    {
        [Inject]
        public string userId { get; set; }

        [Inject]
        public INetworkService networkService { get; set; }

        [Inject]
        public UserModel userModel { get; set; }

        [Inject]
        public PlaySendFriendshipSignal playSendFriendship { get; set; }

        public override void Execute()
        {
            // The id is added before sending, and no server reply is awaited here.
            userModel.sentFriendshipInvitations.Add(userId);

            var request = new AddFriendRequest();
            request.userId = userId;
            networkService.Send(request);
            playSendFriendship.Dispatch();
        }

    }
}
