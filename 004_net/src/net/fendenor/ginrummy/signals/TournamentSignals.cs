/*
 * Declares the tournament events as stateless strange signal types, many of them in request,
 * response and plain-event triples named after one action such as start, leave, join or cancel.
 * The generic argument is the payload listeners receive on dispatch. The request signals here
 * carry nothing, except TournamentJoinRequestSignal's bool and TournamentClaimGiftRequestSignal's
 * int.
 */
using net.fendenor.ginrummy.tournament;
using strange.extensions.signal.impl;

namespace net.fendenor.ginrummy.signals
{
    /// <summary>
    /// Tournament requests, server responses and the events the tournament scene listens to.
    /// </summary>
    public class TournamentActivateBuyLivesOnGoingSignal : Signal { }

    public class TournamentBuyLivesPopupLifetimeSignal : Signal<bool> { }

    public class TournamentBuyLivesWaitForAnimationSignal : Signal { }

    public class TournamentCancelRequestSignal : Signal { }

    public class TournamentCancelResponseSignal : Signal<TournamentCancelResponse> { }

    public class TournamentCancelSignal : Signal { }

    public class TournamentChanceToContinueRequestSignal : Signal { }

    public class TournamentChanceToContinueResponseSignal : Signal<TournamentChanceToContinueResponse> { }

    public class TournamentChanceToContinueSignal : Signal { }

    /// <summary>
    /// The int is the claim request's only payload. The response and event signals that follow both
    /// carry a TournamentClaimedGift rather than a response type.
    /// </summary>
    public class TournamentClaimGiftRequestSignal : Signal<int> { }

    public class TournamentClaimGiftResponseSignal : Signal<TournamentClaimedGift> { }

    public class TournamentClaimGiftSignal : Signal<TournamentClaimedGift> { }

    /// <summary>
    /// TournamentContinueResponseSignal has no request or plain-event partner here, unlike the
    /// chance-to-continue triple above it.
    /// </summary>
    public class TournamentContinueResponseSignal : Signal<TournamentContinueResponse> { }

    /// <summary>
    /// Carries the error code of the tournament response that failed.
    /// </summary>
    public class TournamentErrorSignal : Signal<int> { }

    public class TournamentFriendRequestSignal : Signal { }

    public class TournamentFriendResponseSignal : Signal<TournamentFriendResponse> { }

    public class TournamentFriendSignal : Signal { }

    public class TournamentHideMask : Signal { }

    public class TournamentInfoResponseSignal : Signal<TournamentInfoResponse> { }

    /// <summary>
    /// This is dispatched with the same TournamentInfoResponse as TournamentInfoResponseSignal. By
    /// contrast, the join, leave, cancel, play-now and play-now cancel events carry nothing, so
    /// their listeners get no response data.
    /// </summary>
    public class TournamentInfoSignal : Signal<TournamentInfoResponse> { }

    /// <summary>
    /// The bool is the join request's only payload; the matching TournamentJoinSignal carries none.
    /// </summary>
    public class TournamentJoinRequestSignal : Signal<bool> { }

    public class TournamentJoinResponseSignal : Signal<TournamentJoinResponse> { }

    public class TournamentJoinSignal : Signal { }

    public class TournamentLeaveRequestSignal : Signal { }

    public class TournamentLeaveResponseSignal : Signal<TournamentLeaveResponse> { }

    public class TournamentLeaveSignal : Signal { }

    public class TournamentPlayNowCancelRequestSignal : Signal { }

    public class TournamentPlayNowCancelResponseSignal : Signal<TournamentPlayNowCancelResponse> { }

    public class TournamentPlayNowCancelSignal : Signal { }

    public class TournamentPlayNowResponseSignal : Signal<TournamentPlayNowResponse> { }

    public class TournamentPlayNowSignal : Signal { }

    public class TournamentPlayRequestSignal : Signal { }

    public class TournamentProfilePressedSignal : Signal { }

    public class TournamentShowMask : Signal { }

    public class TournamentStartRequestSignal : Signal { }

    public class TournamentStartResponseSignal : Signal<TournamentStartResponse> { }

    /// <summary>
    /// TournamentStartSignal carries the same TournamentStartResponse type as its response signal,
    /// while TournamentStartedResponseSignal has its own TournamentStartedResponse.
    /// </summary>
    public class TournamentStartSignal : Signal<TournamentStartResponse> { }

    public class TournamentStartedResponseSignal : Signal<TournamentStartedResponse> { }

    public class TournamentTimeExpiredSignal : Signal { }

    public class TournamentWillNotContinueSignal : Signal { }
}
