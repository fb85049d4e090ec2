/*
 * Runs a Facebook connection as a command that stays alive across asynchronous callbacks. Execute
 * retains itself, stamps appModel.loginStartTime, and reaches OnFacebookInitComplete either
 * directly when the SDK is already initialised or through facebookService.Init. That step goes
 * straight to OnLoginComplete when a session exists; otherwise it requests a read login. Success
 * shows the loading widget and dispatches a logout signal when a user is already loaded. Failure
 * hides the widget, reports error 702 only when no user is loaded, and marks the command failed.
 * Each ending path calls Release.
 */
using System;
using net.fendenor.gaminglib.build;
using net.fendenor.gaminglib.facebook;
using net.fendenor.gaminglib.logger;
using net.fendenor.gaminglib.util;
using net.fendenor.ginrummy.signals;
using net.fendenor.ginrummy.util;
using strange.extensions.command.impl;
using System.Runtime.InteropServices;

namespace net.fendenor.ginrummy
{
    public class FacebookConnectCommand : Command
    {
        [Inject]
        public LoginType loginType { get; set; }

        [Inject]
        public IFacebookService facebookService { get; set; }

        [Inject]
        public LoginFailedSignal loginFailedSignal { get; set; }

        [Inject]
        public LoadingWidgetController loadingWidgetController { get; set; }

        [Inject]
        public UserLogoutSignal userLogoutSignal { get; set; }

        [Inject]
        public UserModel userModel { get; set; }

        [Inject]
        public IPeakLogger logger { get; set; }

        [Inject]
        public AppModel appModel { get; set; }


        [DllImport("__Internal")]
		public static extern void iosCustomInit();

        public override void Execute()
        {
            // Without Retain the command would be released when Execute returns, before the
            // callbacks below run.
            Retain();
            appModel.loginStartTime = DateTime.Now;
            if (Facebook.Unity.FB.IsInitialized)
            {
                OnFacebookInitComplete();
            }
            else
            {
                // The native init runs only on iOS device builds, not in the editor, and always
                // before the service's Init.
                if(BuildInfo.isIOS() && !BuildInfo.isUnityEditor())
                    iosCustomInit();
                
                facebookService.Init(OnFacebookInitComplete); 
            }        
         
        }

        private void OnFacebookInitComplete()
        {
            if (Facebook.Unity.FB.IsLoggedIn)
            {
                OnLoginComplete();
            }
            else
            {
				facebookService.ReadLogin(OnLoginComplete, OnLoginError);
            }
        }

        private void OnLoginComplete()
        {
            if (null != userModel.user) //if user is guest
            {
                userLogoutSignal.Dispatch(false);
            }
            loadingWidgetController.ShowLoadingWidget(90, 0);
            Release();
        }

        private void OnLoginError(FacebookError error)
        {
            loadingWidgetController.HideLoadingWidget();
            if (null == userModel.user)
            {
                loginFailedSignal.Dispatch(loginType, new Error(702, error.errorText));
            }
            Fail();
            Release();
        }
    }
}// namespace net.fendenor.ginrummy
