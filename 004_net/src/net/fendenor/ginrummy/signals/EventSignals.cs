
/*
 * Declares StrangeIoC signal types for table and game events. Each empty subclass is a separate
 * type for injection and binding, and its type arguments are the payload passed to Dispatch and to
 * listeners. Several reuse a response type from the received-response signals, such as PassSignal
 * and PassResponseSignal both carrying PassResponse, so the same data can travel on two separate
 * channels.
 */
namespace net.fendenor.ginrummy.signals
{
    public class LeaveTableSignal : strange.extensions.signal.impl.Signal<LeaveTableResponse> { }
	
	public class JoinTableSignal : strange.extensions.signal.impl.Signal { }
	
    public class StartGameSignal : strange.extensions.signal.impl.Signal<StartGameResponse> { }

    public class PassSignal : strange.extensions.signal.impl.Signal<PassResponse> { }

    public class PlayerPlaySignal : strange.extensions.signal.impl.Signal<PlayResponse> { }

    /// <summary>
    /// Shares PlayResponse with PlayerPlaySignal; the separate type lets listeners subscribe to the
    /// opponent's plays alone.
    /// </summary>
    public class OpponentPlaySignal : strange.extensions.signal.impl.Signal<PlayResponse> { }

    public class TurnChangeSignal : strange.extensions.signal.impl.Signal<TurnChangeResponse> { }

    /// <summary>
    /// Adds a bool to the payload that UserInfoChangeResponseSignal carries by itself.
    /// </summary>
    public class UserInfoChangeSignal : strange.extensions.signal.impl.Signal<UserInfoChangeResponse, bool> { }

    public class RewardedAdChipsClaimed : strange.extensions.signal.impl.Signal<string> { }

    /// <summary>
    /// VideoAdModel dispatches this with no payload after the lobby button countdown resets.
    /// </summary>
    public class AdDataUpdatedSignal : strange.extensions.signal.impl.Signal { }

    public class RoundFinishSignal : strange.extensions.signal.impl.Signal<RoundFinishResponse> { }
	
	public class UserJoinedSignal : strange.extensions.signal.impl.Signal<UserJoinedResponse> { }

    public class UserLeftSignal : strange.extensions.signal.impl.Signal<UserLeftResponse> { }

    public class EndGameSignal : strange.extensions.signal.impl.Signal<EndGameResponse> { }

    public class DeckFinishSignal : strange.extensions.signal.impl.Signal<DeckFinishResponse> { }

    public class TimeBonusSignal : strange.extensions.signal.impl.Signal<TimeBonusResponse> { }

    public class TimeBonusRequestSignal : strange.extensions.signal.impl.Signal<uint> { }

    public class InboxCountSignal : strange.extensions.signal.impl.Signal<int> { }

    public class InvitableUserListSignal : strange.extensions.signal.impl.Signal<InvitableUserListResponse> { }

    public class FriendStatusChangeSignal : strange.extensions.signal.impl.Signal<FriendStatusChangeResponse> { }

    public class SendJoinFriendRequestSignal : strange.extensions.signal.impl.Signal<long> { }
    public class IncomingFriendshipSignal : strange.extensions.signal.impl.Signal<IncomingFriendshipResponse> { }
    public class SentFriendshipSignal : strange.extensions.signal.impl.Signal <SentFriendshipResponse> { }
}
