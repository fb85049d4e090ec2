/*
 * Starts loading inbox message threads, first asking for the friend list if it has not been
 * received. Nothing is sent when the inbox model is already available.
 */
using net.fendenor.gaminglib.network;
using strange.extensions.command.impl;

namespace net.fendenor.ginrummy
{
    public class GetFriendsAndMessagesRequestCommand : Command
    {
        [Inject]
        public InboxMessageModel InboxMessageModel { get; set; }

        [Inject]
        public UserModel UserModel { get; set; }

        [Inject]
        public INetworkService NetworkService { get; set; }

        public override void Execute()
        {
            if (InboxMessageModel.Available)
            {
                return;
            }

            // The flag is set before either request, so it is also recorded when only
            // GetFriendsRequest goes out now and InboxMessageThreadsRequest is not sent.
            UserModel.IsMessagesRequested = true;
            if (UserModel.IsFriendsReceived == false)
            {
                NetworkService.Send(new GetFriendsRequest());
                return;
            }
            NetworkService.Send(new InboxMessageThreadsRequest());
        }
    }
}
