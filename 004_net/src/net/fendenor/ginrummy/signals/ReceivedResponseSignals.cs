/*
 * Declares StrangeIoC signals, mostly one per server response type, each carrying that response
 * object to its listeners. A few request signals carrying a single string sit alongside them,
 * together with signals that carry no payload or a bool and are used for card handling and
 * end-of-game UI.
 */
namespace net.fendenor.ginrummy.signals
{
	/// <summary>
	/// Like the rest here, an empty subclass whose only role is to be a distinct type that
	/// StrangeIoC can bind and inject.
	/// </summary>
	public class JoinTableResponseSignal : strange.extensions.signal.impl.Signal<JoinTableResponse> { }

    public class JoinRoomResponseSignal : strange.extensions.signal.impl.Signal<JoinRoomResponse> { }
	
    public class LeaveTableResponseSignal : strange.extensions.signal.impl.Signal<LeaveTableResponse> { }

    public class StartGameResponseSignal : strange.extensions.signal.impl.Signal<StartGameResponse> { }

    public class PassResponseSignal : strange.extensions.signal.impl.Signal<PassResponse> { }

    public class PlayResponseSignal : strange.extensions.signal.impl.Signal<PlayResponse> { }

    public class TurnChangeResponseSignal : strange.extensions.signal.impl.Signal<TurnChangeResponse> { }

    /// <summary>
    /// Carries the response alone, while UserInfoChangeSignal adds a bool.
    /// </summary>
    public class UserInfoChangeResponseSignal : strange.extensions.signal.impl.Signal<UserInfoChangeResponse> { }
	
	public class RoundFinishResponseSignal : strange.extensions.signal.impl.Signal<RoundFinishResponse> { }

    public class InviteUserResponseSignal : strange.extensions.signal.impl.Signal<InviteUserResponse> { }

    /// <summary>
    /// Request signals such as this one and UserProfileRequestSignal carry one string.
    /// </summary>
    public class InviteUserRequestSignal : strange.extensions.signal.impl.Signal<string> { }

    public class UserJoinedResponseSignal : strange.extensions.signal.impl.Signal<UserJoinedResponse> { }

    public class UserLeftResponseSignal : strange.extensions.signal.impl.Signal<UserLeftResponse> { }

    public class EndGameResponseSignal : strange.extensions.signal.impl.Signal<EndGameResponse> { }

    public class DeckFinishResponseSignal : strange.extensions.signal.impl.Signal<DeckFinishResponse> { }

    public class CreateTableResponseSignal : strange.extensions.signal.impl.Signal<CreateTableResponse> { }

    public class TimeBonusResponseSignal : strange.extensions.signal.impl.Signal<TimeBonusResponse> { }

    public class UserProfileResponseSignal : strange.extensions.signal.impl.Signal<UserProfileResponse> { }

    public class UserProfileRequestSignal : strange.extensions.signal.impl.Signal<string> { }

    public class UserSecondConnectionSignal : strange.extensions.signal.impl.Signal { }

    public class RestartMessageResponseSignal : strange.extensions.signal.impl.Signal<RestartMessageResponse> { }

    public class UserLogoutSignal : strange.extensions.signal.impl.Signal<bool> { }

    public class UpdateProfileViewSignal : strange.extensions.signal.impl.Signal<long, bool> { }

    /// <summary>
    /// From here on the signals carry no response object; only MyPickTurnEndedSignal has a payload,
    /// a bool.
    /// </summary>
    public class DisplayGameEndPopupSignal : strange.extensions.signal.impl.Signal { }

    public class MyPickTurnStartedSignal : strange.extensions.signal.impl.Signal { }

    public class MyPickTurnEndedSignal : strange.extensions.signal.impl.Signal<bool> { }

    public class HandCardBeganDraggingSignal : strange.extensions.signal.impl.Signal { }

    public class PlayerThrewCardSignal : strange.extensions.signal.impl.Signal { }

    public class PlayerPressedSortButtonSignal : strange.extensions.signal.impl.Signal { }

    public class CardIndexChangedByDraggingSignal : strange.extensions.signal.impl.Signal { }
}
