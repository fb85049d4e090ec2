/*
 * Connects the settings view to login, push and server services. OnRegister gives the view a
 * reference back to this mediator and listens for login success; when this object is active, a
 * login success hides the loading widget and closes the canvas. Facebook login starts by showing
 * the loading widget and dispatching a signal. Logout calls the Facebook service and then
 * dispatches the logout signal. Notification changes update a push tag, post the setting to the
 * server and set a pref.
 */
using net.fendenor.ginrummy.signals;

namespace net.fendenor.ginrummy
{
    public class SettingsMediator : strange.extensions.mediation.impl.Mediator
    {
        [Inject]
        public SettingsView view { get; set; }

        [Inject]
        public UserLogoutSignal userLogoutSignal { get; set; }

        [Inject]
        public LoadingWidgetController loadingWidgetController { get; set; }

        [Inject]
        public StartFacebookLoginSignal facebookLoginSignal { get; set; }

        [Inject]
        public IOneSignal oneSignal { get; set; }
        
        [Inject]
        public net.fendenor.gaminglib.facebook.IFacebookService facebookService { get; set; }

        [Inject]
        public UserModel userModel { get; set; }

        [Inject]
        public net.fendenor.ginrummy.signals.LoginSuccessSignal loginSuccessSignal { get; set; }

        [Inject]
        public net.fendenor.gaminglib.http.IHttpClient httpClient { get; set; }

        [Inject]
        public AppModel appModel { get; set; }

        public override void OnRegister()
        {
            base.OnRegister();
            // The view's buttons call back through this reference, so they depend on registration
            // having run.
            view.Init(this);
            loginSuccessSignal.AddListener(OnLoginSuccess);
        }

        private void OnDestroy()
        {
            // Removes the listener so the signal keeps no handler for a destroyed mediator.
            loginSuccessSignal.RemoveListener(OnLoginSuccess);
        }
        

        public void OnLoginSuccess(LoginType loginType, LoginResponse loginResponse)
        {
            if (base.gameObject.activeInHierarchy)
            {
                loadingWidgetController.HideLoadingWidget();
                view.CloseCanvas();
            }
        }

        public void FacebookLoginButtonPressed()
        {
            loadingWidgetController.ShowLoadingWidget(90, 0);
            facebookLoginSignal.Dispatch(LoginType.FACEBOOK);
        }

        public void FacebookLogoutButtonPressed()
        {
            facebookService.Logout();
            userLogoutSignal.Dispatch(true);
        }
        
        public void NotificationSettingsChanged(bool isOpen)
        {
            if (isOpen)
            {
                // Turning notifications on deletes the "Notification" tag, and turning them off
                // sets it to "0".
                oneSignal.DeleteTag("Notification");
            }
            else
            {
                oneSignal.SendTag("Notification", "0");
            }

            net.fendenor.gaminglib.http.HttpRequest request = new net.fendenor.gaminglib.http.HttpRequest.PeakBuilder(appModel.NotificationSettingUrl, net.fendenor.gaminglib.http.RequestMethod.POST)
                    .AddHeader("token", appModel.web_token)
                    .AddFormField("push_notification", isOpen ? "1" : "0")
                    .EnableLog()
                    .Build();
            // All three callbacks are null, so the response and any error are ignored.
            httpClient.Send(request, null, null, null);

            // Stored as 1 whichever way the switch moved.
            UnityEngine.PlayerPrefs.SetInt("PushNotificationSettingKey", 1);
        }
    }
}
