/*
 * Handles a reply to a friendship request the user sent. An accepted reply adds the replying user
 * to the user model's friends, and every reply, accepted or not, is then passed on through the
 * sent-friendship signal.
 */
using strange.extensions.command.impl;
using net.fendenor.ginrummy.signals;

namespace net.fendenor.ginrummy
{
    public class SentFriendshipResponseCommand : Command
    {
        #region Injected members

        [Inject]
        public SentFriendshipResponse response { get; set; }

        [Inject]
        public SentFriendshipSignal sentFriendshipSignal { get; set; }

        [Inject]
        public UserModel userModel { get; set; }
        #endregion

        #region implemented abstract members of Command
        public override void Execute()
        {
            if (response.accepted)
            {
                userModel.AddFriend(response.user);
            }
            sentFriendshipSignal.Dispatch(response);
        }
        #endregion

    }
}
