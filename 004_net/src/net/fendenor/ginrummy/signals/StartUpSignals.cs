/*
 * Declares signals for app start-up, login, billing setup and purchase verification, using the
 * StrangeIoC Signal type through a using directive. Each login route carries a LoginType, success
 * adds the LoginResponse and failure an Error, so listeners know which route produced the result.
 */
using net.fendenor.ginrummy.billing;
using net.fendenor.ginrummy.util;
using strange.extensions.signal.impl;

namespace net.fendenor.ginrummy.signals
{
    public class EditorTestSignal : Signal<EditorTestSignalType> { }

    public class StartAppSignal : Signal { }

    public class StartGuestLoginSignal : Signal<LoginType> { }

    public class StartFacebookLoginSignal : Signal<LoginType> { }

    public class StartReconnectSignal : Signal<LoginType> { }

    public class StartReconnectWithLoginDataSignal : Signal<LoginType> { }
    public class LoginResponseSignal : Signal<LoginResponse> { }

    public class LoginSuccessSignal : Signal<LoginType, LoginResponse> { }

    public class LoginFailedSignal : Signal<LoginType, Error> { }

    public class StartPostLoginSignal : Signal<LoginType> { }

    public class StartBillingLibrarySignal : Signal { }

    public class StartPurchaseProductSignal : Signal<DeveloperPayload> { }

    public class StartVerifyPurchasedProductSignal : Signal<PaymentVerificationRequest> { }

    public class QueryInventoryResultSignal : Signal { }
}
