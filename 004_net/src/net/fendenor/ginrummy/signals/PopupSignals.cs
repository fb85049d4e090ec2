/*
 * Declares the popup and push-notification-list events as strange signal types.
 * PopupDisplayedSignal and PopupDismissedSignal carry a System.Type, so listeners learn which
 * popup class was involved rather than getting an instance.
 */
using strange.extensions.signal.impl;

namespace net.fendenor.ginrummy.signals
{
    /// <summary>
    /// Popups and push notification lists.
    /// </summary>
    public class AllPopupsClosedSignal : Signal { }

    public class GameStartPopupToggledSignal : Signal<bool> { }

    public class LeaveConfirmPopupNoButtonPressedSignal : Signal { }

    public class PopupDismissedSignal : Signal<System.Type> { }

    public class PopupDisplayedSignal : Signal<System.Type> { }

    public class PushNotificationListRequestSignal : Signal { }

    public class PushNotificationListResponseSignal : Signal<PushNotificationListResponse> { }

    /// <summary>
    /// Carries one string to save.
    /// </summary>
    public class PushNotificationListSaveRequestSignal : Signal<string> { }

    public class ShowGameStartPopupSignal : Signal { }

    public class ShowPushNotificationListSignal : Signal<bool> { }
}
