using strange.extensions.signal.impl;
using Wellezo.GinRummyPlus;

namespace net.fendenor.ginrummy.signals
{
    /// <summary>
    /// Win streak data and its recovery.
    /// </summary>
    public class WinStreakDataUpdateResponseSignal : Signal<WinStreakDataUpdateResponse> { }

    public class WinStreakDataUpdateSignal : Signal { }

    public class WinStreakRecoverRequestSignal : Signal { }

    public class WinStreakRecoverResponseSignal : Signal<WinStreakRecoverResponse> { }

    public class WinStreakRecoverSignal : Signal<int> { }

    public class WinStreakShowRecoverResponseSignal : Signal<WinStreakShowRecoverResponse> { }
}
