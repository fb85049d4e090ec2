using strange.extensions.signal.impl;

namespace net.fendenor.ginrummy.signals
{
    /// <summary>
    /// Crown and flag display on the profile, and the Wellezo pin.
    /// </summary>
    public class ChangeCrownDisplayRequestSignal : Signal<bool> { }

    /// <summary>
    /// Carries the user's uid and whether the crown is shown.
    /// </summary>
    public class ChangeCrownDisplaySignal : Signal<long, bool> { }

    public class ChangeFlagDisplayRequestSignal : Signal<bool> { }

    /// <summary>
    /// Carries the user's uid and whether the flag is shown.
    /// </summary>
    public class ChangeFlagDisplaySignal : Signal<long, bool> { }

    public class WellezoPinRequestSignal : Signal { }

    public class WellezoPinResponseSignal : Signal<bool> { }
}
