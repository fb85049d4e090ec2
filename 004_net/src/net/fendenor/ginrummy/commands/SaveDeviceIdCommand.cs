/*
 * Registers the selected device id for a Google account on the server and then finishes the guest
 * sign-in. Execute retains the command with a 30 second timer and fails at once if no device id is
 * selected; otherwise it shows the loading widget and posts the request. OnSelectHttpSuccess
 * parses the reply. On success the id is saved locally, and then a guest login restarts for a new
 * device id while other ids complete normally. Parse errors, server errors, HTTP errors and
 * timeouts all go through CommandFailed, which also hides the widget and marks guest
 * authentication complete.
 */
using System;
using UnityEngine;
using net.fendenor.gaminglib.build;
using net.fendenor.gaminglib.command;
using net.fendenor.gaminglib.http;
using net.fendenor.gaminglib.logger;
using net.fendenor.gaminglib.util;
using net.fendenor.ginrummy.signals;

namespace net.fendenor.ginrummy.commands
{
    public class SaveDeviceIdCommand : AttributedCommand
    {
        [Inject]
        public AndroidThirdPartyAccount AndroidThirdPartyAccount { get; set; }

        [Inject]
        public IPeakLogger PeakLogger { get; set; }

        [Inject]
        public AppModel AppModel { get; set; }

        [Inject]
        public IHttpClient HttpClient { get; set; }

        [Inject]
        public StartReconnectWithLoginDataSignal ReconnectWithLoginDataSignal { get; set; }

        [Inject]
        public UserLogoutSignal UserLogoutSignal { get; set; }
        
        [Inject]
        public LoadingWidgetController LoadingWidgetController { get; set; }
        
        public override void Execute()
        {
            Retain();
            StartTimer(30.0f);
            if (!AndroidThirdPartyAccount.HasSelectedDeviceId())
            {
                CommandFailed("No selected deviceId found in AndroidThirdPartyAccount.");
                return;
            }

            LoadingWidgetController.ShowLoadingWidget(10f, 0.3f);
            RequestDeviceIdSave();
        }

        private void RequestDeviceIdSave()
        {
            string googleId = AndroidThirdPartyAccount.AccountId;
            string deviceId = AndroidThirdPartyAccount.SelectedDeviceId;

            HttpRequest request = new HttpRequest.PeakBuilder(this.AppModel.GoogleDeviceSaveUrl, RequestMethod.POST)
                    .AddParameter("google_id", googleId)
                    .AddParameter("hash", CommonUtil.GetMD5FromString("HASH_KEY_PLACEHOLDER" + googleId))
                    .AddParameter("primary", "1")
                    .AddParameter("device_id", deviceId)
                    .EnableLog()
                    .Build();

            HttpClient.Send(request, OnSelectHttpSuccess, OnSelectHttpError);
            PeakLogger.I("Sent device id save request for the id " + googleId + " using deviceID: " + deviceId, null);
        }

        public void OnSelectHttpSuccess(HttpResponse httpResponse)
        {
            SaveDeviceIdResponse responseObject;
            try
            {
                responseObject = JsonUtility.FromJson<SaveDeviceIdResponse>(httpResponse.Text);
                // Both a null parse result and a thrown parse exception fail the command and log
                // the raw reply.
                if (responseObject == null)
                {
                    CommandFailed("Error while parsing: " + httpResponse.Text);
                    return;
                }
            }
            catch (Exception e)
            {
                CommandFailed(e.Message + " | Response was: " + httpResponse.Text);
                return;
            }

            if (responseObject.IsSuccess)
            {
                // Read before the id is saved, so it reflects the state prior to this save.
                var isFirstTimeGuest = DeviceIdManager.isThisANewUser(AndroidThirdPartyAccount.SelectedDeviceId);
                DeviceIdManager.SaveAndroidThirdPartyDeviceId(AndroidThirdPartyAccount.SelectedDeviceId);
                if (isFirstTimeGuest)
                {
                    // For a new device id the session is logged out and a guest login restarted.
                    // The loading widget is shown again for that reconnect. Neither
                    // HideLoadingWidget nor GuestAuthenticationCompleted is called on this path.
                    UserLogoutSignal.Dispatch(false);
                    ReconnectWithLoginDataSignal.Dispatch(LoginType.GUEST);
                    LoadingWidgetController.ShowLoadingWidget(10, 0.3f);
                    StopTimer();
                    Release();
                }
                else
                {
                    CommandSuccessful();
                }
            }
            else
            {
                CommandFailed("Http server returned error while saving device id.");
            }
        }

        public void OnSelectHttpError(HttpError error)
        {
            CommandFailed(error.Text);
        }

        private void CommandSuccessful()
        {
            StopTimer();
            Release();
            AndroidThirdPartyAccount.GuestAuthenticationCompleted();
            LoadingWidgetController.HideLoadingWidget();
        }

        public override void CommandTimeouted()
        {
            CommandFailed("Command GetDeviceIdsByGoogleIdCommand has timeouted.");
        }

        /// <summary>
        /// Every failure path ends here. It logs, fails the chain, stops the timer and releases,
        /// then hides the widget and marks guest authentication complete.
        /// </summary>
        private void CommandFailed(string errorMessage)
        {
            PeakLogger.I(string.Format("Google Play Authentication: {0}", errorMessage), null);
            Fail();
            StopTimer();
            Release();
            LoadingWidgetController.HideLoadingWidget();
            AndroidThirdPartyAccount.GuestAuthenticationCompleted();
        }
    }

    [Serializable]
    public class SaveDeviceIdResponse
    {
        public string success;
        public string error;

        /// <summary>
        /// True only when 'success' is exactly the string 'true'; any other value, including
        /// 'True', gives false.
        /// </summary>
        public bool IsSuccess
        {
            get { return success.Equals("true"); }
        }
    }
}
