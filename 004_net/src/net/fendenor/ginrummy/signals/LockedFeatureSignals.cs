/*
 * Declares the locked-feature events as stateless strange signal types; a dispatch passes its
 * generic arguments, if any, to every listener.
 */
using strange.extensions.signal.impl;

namespace net.fendenor.ginrummy.signals
{
    /// <summary>
    /// Locked features: purchase, trial, unlock and the auto sort tutorial.
    /// </summary>
    public class AutoSortInteractionBlockedSignal : Signal { }

    public class AutoSortSwitchedSignal : Signal<bool> { }

    public class AutoSortUnlockedSignal : Signal { }

    public class ChatUnlockedSignal : Signal { }

    public class DisplayAutoSortExpiredSignal : Signal<bool> { }

    public class DisplayAutoSortTutorialSignal : Signal<string> { }

    /// <summary>
    /// Starting an unlock carries a FeatureUnlock, while the feature update response carries
    /// Features.
    /// </summary>
    public class FeatureUnlockProcessStartedSignal : Signal<FeatureUnlock> { }

    public class FeatureUpdateResponseSignal : Signal<Features> { }

    /// <summary>
    /// LockedFeaturesBuySignal and LockedFeaturesTriggerTrialSignal take the same single string
    /// payload, as does DisplayAutoSortTutorialSignal.
    /// </summary>
    public class LockedFeaturesBuySignal : Signal<string> { }

    public class LockedFeaturesPurchaseFailedSignal : Signal { }

    public class LockedFeaturesPurchasedSignal : Signal { }

    public class LockedFeaturesQuerySignal : Signal { }

    public class LockedFeaturesTriggerTrialSignal : Signal<string> { }

    public class PrivateMessageUnlockedSignal : Signal { }

    public class PrivateTableUnlockedSignal : Signal { }
}
