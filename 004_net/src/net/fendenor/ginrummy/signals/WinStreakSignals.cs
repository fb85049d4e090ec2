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

    /// <summary>
    /// Carries the recover response's error code: 0 recovered, 1 no streak, 2 not enough gems.
    /// </summary>
    public class WinStreakRecoverSignal : Signal<int> { }

    public class WinStreakShowRecoverResponseSignal : Signal<WinStreakShowRecoverResponse> { }
}
