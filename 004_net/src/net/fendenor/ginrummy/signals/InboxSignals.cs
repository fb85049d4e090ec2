/*
 * Declares StrangeIoC signals for inbox requests and counts, plus purchase results; the failure
 * signal carries the billing library's error code.
 */
using net.fendenor.ginrummy;

namespace net.fendenor.ginrummy.signals
{
    public class InboxRequestSignal : strange.extensions.signal.impl.Signal { }

    public class InboxResponseSignal : strange.extensions.signal.impl.Signal<InboxResponse> { }

    public class InboxCountRequestSignal : strange.extensions.signal.impl.Signal { }

    public class InboxCountResponseSignal : strange.extensions.signal.impl.Signal<InboxCountResponse> { }

    /// <summary>
    /// VideoAdModel listens once to this to stop country ads.
    /// </summary>
    public class PurchaseVerifiedSignal : strange.extensions.signal.impl.Signal { }

    public class PurchaseFailedSignal : strange.extensions.signal.impl.Signal<BillingUnityLibraries.helpers.ErrorCode> { }

}
