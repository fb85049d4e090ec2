/*
 * Placeholder with a login button: clicking it shows the loading widget, hides the owning bottom
 * panel with its slide animation, and dispatches the login signal with the Facebook login type.
 */
using net.fendenor.ginrummy.signals;
using strange.extensions.mediation.impl;
using UnityEngine;

namespace net.fendenor.ginrummy
{
    public class LeaderboardGuestPlaceholder : View
    {
        [Inject]
        public StartFacebookLoginSignal facebookLoginSignal { get; set; }

        [Inject]
        public LoadingWidgetController loadingWidget { get; set; }

        public AbstractBottomPanel bottomPanel;

        public void OnFacebookButtonClicked()
        {
            loadingWidget.ShowLoadingWidget(10.0f, 0.3f);
            bottomPanel.Hide();
            facebookLoginSignal.Dispatch(LoginType.FACEBOOK);
        }
    }
}
