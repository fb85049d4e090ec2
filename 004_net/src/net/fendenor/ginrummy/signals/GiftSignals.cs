using strange.extensions.signal.impl;
using Wellezo.GinRummyPlus.Gifts;

namespace net.fendenor.ginrummy.signals
{
    /// <summary>
    /// Gift requests, server responses and the events the gift views listen to. GiftErrorSignal
    /// carries the error code of the gift response that failed.
    /// </summary>
    public class GiftErrorSignal : Signal<int> { }

    public class GiftGainedRequestSignal : Signal { }

    public class GiftGainedResponseSignal : Signal<GiftGainedResponse> { }

    public class GiftGainedSignal : Signal<GiftGainedResponse> { }

    public class GiftGetAllRequestSignal : Signal { }

    public class GiftGetAllResponseSignal : Signal<GiftGetAllResponse> { }

    public class GiftReceivedResponseSignal : Signal<GiftReceivedResponse> { }

    public class GiftReceivedSignal : Signal<GiftReceivedResponse> { }

    public class GiftRemoveRequestSignal : Signal { }

    /// <summary>
    /// Carries the receiver's uid and the gift to send.
    /// </summary>
    public class GiftSendRequestSignal : Signal<long, GiftModel> { }

    public class GiftSendResponseSignal : Signal<GiftSendResponse> { }

    public class GiftSetTableVisibilitySignal : Signal<bool> { }

    public class WheelOfFortuneGiftSignal : Signal { }
}
