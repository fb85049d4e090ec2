/*
 * Applies a friend removal reply locally: the friend is dropped from the user model, and the inbox
 * thread with that uid is deleted.
 */
using strange.extensions.command.impl;

namespace net.fendenor.ginrummy 
{
    public class RemoveFriendResponseCommand : Command 
    {
        [Inject]
		public RemoveFriendResponse response { get; set; }

		[Inject]
        public UserModel userModel { get; set; }

        [Inject]
        public InboxMessageModel inboxMessageModel { get; set; }

        public override void Execute()
		{
		    userModel.RemoveFriendWithUserId(response.userId);
		    inboxMessageModel.RemoveThreadWithFriendUid(response.userId);
		}
	}
}
