/*
 * Declares the friend events as stateless strange signal types whose generic argument is the
 * payload given to listeners. JoinFriendTableErrorSignal and JoinFriendTableResponseSignal both
 * carry a JoinFriendTableResponse, so an error listener receives the whole response.
 */
using strange.extensions.signal.impl;

namespace net.fendenor.ginrummy.signals
{
    /// <summary>
    /// Friends, Facebook friends and friend tables.
    /// </summary>
    public class ContinueFacebookLoginSignal : Signal<LoginType> { }

    public class FacebookInvitableFriendsReceivedSignal : Signal { }

    public class FriendsReceivedSignal : Signal { }

    public class GetFriendsAndMessagesRequestSignal : Signal { }

    public class GetFriendsRequestSignal : Signal { }

    public class GetFriendsResponseSignal : Signal<GetFriendsResponse> { }

    public class GetOnlineFriendsResponseSignal : Signal<GetOnlineFriendsResponse> { }

    public class JoinFriendTableErrorSignal : Signal<JoinFriendTableResponse> { }

    public class JoinFriendTableResponseSignal : Signal<JoinFriendTableResponse> { }

    public class PlaySendFriendshipSignal : Signal { }
}
