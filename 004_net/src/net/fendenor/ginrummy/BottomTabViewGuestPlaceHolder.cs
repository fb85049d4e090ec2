/*
 * For guest users, the Facebook button hides the bottom panel, shows a loading widget and
 * dispatches a logout signal followed by a Facebook login signal. BottomTab must be set before the
 * button is clicked.
 */
namespace net.fendenor.ginrummy {
    using net.fendenor.ginrummy.signals;
    using strange.extensions.mediation.impl;

    public class BottomTabViewGuestPlaceHolder : View {
        [Inject]
        public StartFacebookLoginSignal facebookLoginSignal { get; set; }
        [Inject]
        public UserLogoutSignal userLogoutSignal { get; set; }
        [Inject]
        public LoadingWidgetController loadingWidget { get; set; }

        private BottomTabViewController bottomTab;
        public BottomTabViewController BottomTab {
            get { return bottomTab; }
            set { bottomTab = value; }
        }

        public void OnFacebookButtonClicked() {
            loadingWidget.ShowLoadingWidget(10, 0.3f);
            bottomTab.Hide();

            userLogoutSignal.Dispatch(false);
            facebookLoginSignal.Dispatch(LoginType.FACEBOOK);
        }
    }
}
