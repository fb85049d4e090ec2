/*
 * Declares StrangeIoC signals for the friends panel: requests carrying id strings or a long array,
 * and responses carrying the matching response objects.
 */
using net.fendenor.ginrummy;

namespace net.fendenor.ginrummy.signals
{
    public class InvitableUserListResponseSignal : strange.extensions.signal.impl.Signal<InvitableUserListResponse>
    {

    }

    public class FriendStatusChangeResponseSignal : strange.extensions.signal.impl.Signal<FriendStatusChangeResponse>
    {
    }

    public class SendCoinsRequestSignal : strange.extensions.signal.impl.Signal<long[]>
    {

    }

    public class AddFriendRequestSignal : strange.extensions.signal.impl.Signal<string>
    {

    }

    public class IncomingFriendshipResponseSignal : strange.extensions.signal.impl.Signal<IncomingFriendshipResponse>
    {

    }

    public class RemoveFriendRequestSignal : strange.extensions.signal.impl.Signal<string>
    {

    }

    public class RemoveFriendResponseSignal : strange.extensions.signal.impl.Signal<RemoveFriendResponse>
    {

    }

    public class IncomingFriendshipReplyRequestSignal : strange.extensions.signal.impl.Signal<string, int>
    {

    }

    public class SentFriendshipResponseSignal : strange.extensions.signal.impl.Signal<SentFriendshipResponse>
    {
    }
    
    /// <summary>
    /// UserModel dispatches this from AddFriend and RemoveFriendWithUserId, with the kind of change
    /// and the friend's uid as a string.
    /// </summary>
    public class FriendListUpdatedSignal : strange.extensions.signal.impl.Signal<FriendsPanelController.FriendStatusChange, string>
    {
    }
}
