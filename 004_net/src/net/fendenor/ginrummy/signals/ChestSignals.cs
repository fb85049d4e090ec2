using strange.extensions.signal.impl;
using Wellezo.GinRummyPlus.Signals;

namespace net.fendenor.ginrummy.signals
{
    /// <summary>
    /// Chest requests, server responses and the events raised after them.
    /// </summary>
    public class ChestActivateRequestSignal : Signal<ChestActivateRequest> { }

    public class ChestActivateResponseSignal : Signal<ChestActivateResponse> { }

    public class ChestActivateSignal : Signal<ChestActivateResponse> { }

    /// <summary>
    /// Carries the error code of the chest response that failed.
    /// </summary>
    public class ChestErrorSignal : Signal<int> { }

    public class ChestInfoRequestSignal : Signal { }

    public class ChestInfoResponseSignal : Signal<ChestInfoResponse> { }

    public class ChestInfoSignal : Signal { }

    public class ChestOpenRequestSignal : Signal<ChestOpenRequest> { }

    public class ChestOpenResponseSignal : Signal<ChestOpenResponse> { }

    public class ChestOpenSignal : Signal<ChestOpenResponse> { }

    public class ChestPanelToggledSignal : Signal<ChestPanelState> { }

    public class ChestUpdateResponseSignal : Signal<ChestUpdateResponse> { }

    public class ChestUpdateSignal : Signal<ChestUpdateResponse> { }

    public class ChestWonResponseSignal : Signal<ChestWonResponse> { }
}
