using strange.extensions.signal.impl;
using UnityEngine;
using UnityNativePlugins.Permission;

namespace net.fendenor.ginrummy.signals
{
    /// <summary>
    /// Login, guest authentication, table start and other game-flow signals.
    /// </summary>
    public class AgeVerificationSignal : Signal { }

    public class ApplicationPausedSignal : Signal<bool> { }

    public class CheatRequestSignal : Signal<CheatRequest> { }

    public class DisplayHelpViewSignal : Signal<string, Texture2D> { }

    public class FeedbackResponseSignal : Signal<FeedbackResponse> { }

    public class GetUserFeaturesRequestSignal : Signal { }

    public class GuestAuthenticationCompletedSignal : Signal { }

    public class HidePrivateTableUISignal : Signal { }

    public class HowToPlayActivatedSignal : Signal { }

    public class LevelUpSignal : Signal<int> { }

    public class LoginFailedBecauseOfBanSignal : Signal<UserBan> { }

    public class OpponentReadyToStartResponseSignal : Signal<OpponentReadyToStartResponse> { }

    public class OpponentReadyToStartSignal : Signal<OpponentReadyToStartResponse> { }

    /// <summary>
    /// Carries the permission type and the result the device gave for it.
    /// </summary>
    public class PermissionResultSignal : Signal<int, PermissionResult> { }

    public class PlayNowRequestSignal : Signal { }

    public class PlayNowResponseSignal : Signal<PlayNowResponse> { }

    public class ProcessDeepLinkDataSignal : Signal { }

    public class SaveDeviceIdSignal : Signal { }

    /// <summary>
    /// Carries the login type, the error type and the ban that stopped the login.
    /// </summary>
    public class ShowVideoAdForBannedUserSignal : Signal<LoginType, int, UserBan> { }

    public class StartGuestAuthenticationSignal : Signal { }

    public class TopSliderOpeningSignal : Signal<ITopSlider> { }

    public class TutorialEndSignal : Signal { }

    public class UserAgreementRequestSignal : Signal<UserAgreementRequest> { }

    public class UserAgreementResponseSignal : Signal<GinRummyResponse> { }

    public class UserFeaturesUpdatedSignal : Signal { }
}
