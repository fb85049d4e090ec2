/*
 * Finds the user accounts belonging to the device ids stored on the Android account and stores
 * them as possible users. With no stored ids it skips the network, selects the current device's id
 * and succeeds at once. Otherwise it shows the loading widget and posts the ids as one
 * comma-separated form field. The isFinished flag lets only the first of success, failure or
 * timeout end the command. That first outcome hides the widget, stops the timer and releases the
 * command, and later HTTP callbacks are ignored.
 */
using net.fendenor.gaminglib.build;
using net.fendenor.gaminglib.command;
using net.fendenor.gaminglib.http;
using net.fendenor.gaminglib.logger;
using net.fendenor.gaminglib;
using System.Collections.Generic;
using System.Text;
using UnityEngine;

namespace net.fendenor.ginrummy
{
    public class GetUsersByDeviceIdsCommand : AttributedCommand
    {
        /// <summary>
        /// Buffer that GetDeviceIds appends the comma-joined ids to.
        /// </summary>
        private readonly StringBuilder stringBuilder = new StringBuilder();

        /// <summary>
        /// Set by CommandSuccessful and CommandFailed. Once set, the HTTP callbacks return without
        /// doing anything.
        /// </summary>
        private bool isFinished;

        [Inject]
        public IPeakLogger PeakLogger { get; set; }

        [Inject]
        public AndroidThirdPartyAccount AndroidThirdPartyAccount { get; set; }

        [Inject]
        public AppModel AppModel { get; set; }

        [Inject]
        public IHttpClient HttpClient { get; set; }

        [Inject]
        public LoadingWidgetController LoadingWidgetController { get; set; }

        public override void Execute()
        {
            Retain();
            StartTimer(30);

            // On this path no widget was shown, but CommandSuccessful still calls
            // HideLoadingWidget and releases the command retained above.
            if (AndroidThirdPartyAccount.HasNoDeviceIds())
            {
                AndroidThirdPartyAccount.SelectedDeviceId = DeviceIdManager.GetDeviceId;
                CommandSuccessful();
            }
            else
            {
                LoadingWidgetController.ShowLoadingWidget();
                RequestUsersByDeviceIds();
            }
        }

        private void RequestUsersByDeviceIds()
        {
            string ids = GetDeviceIds();

            HttpRequest getIdsRequest = new HttpRequest.PeakBuilder(AppModel.GoogleDeviceAccountsUrl, RequestMethod.POST)
                        .AddFormField("ids", ids)
                        .EnableLog()
                        .Build();

            HttpClient.Send(getIdsRequest, OnRequestSuccess, OnRequestFail);
            PeakLogger.I("Users are requested by using device ids: " + ids);
        }

        private string GetDeviceIds()
        {
            // Joins the device_id values with commas and no trailing separator. For example, ids
            // a, b and c give "a,b,c", and a single id gives just that id.
            List<DeviceIdGoogleIdPair> deviceIds = AndroidThirdPartyAccount.deviceIds.data;
            for (int i = 0, length = deviceIds.Count; i < length; i++)
            {
                stringBuilder.Append(deviceIds[i].device_id);
                if (i != length - 1)
                {
                    stringBuilder.Append(",");
                }
            }
            return stringBuilder.ToString();
        }

        private void OnRequestFail(HttpError error)
        {
            // A reply that arrives after a timeout or another outcome is ignored, so cleanup is
            // not repeated.
            if (isFinished) return;
            CommandFailed(error.Text);
        }

        private void OnRequestSuccess(HttpResponse response)
        {
            if (isFinished) return;
            try
            {
                UserAccountData userAccountData = JsonUtility.FromJson<UserAccountData>(response.Text);

                // A null parse counts as a failure, like an exception, and the raw response text
                // is logged.
                if (userAccountData == null)
                {
                    CommandFailed("Error while parsing: " + response.Text);
                    return;
                }

                // Only the data list is kept from the parsed wrapper.
                AndroidThirdPartyAccount.possibleUsers = userAccountData.data;
                CommandSuccessful();
            }
            catch (System.Exception e)
            {
                CommandFailed(e.Message + " | Response was: " + response.Text);
            }
        }

        private void CommandSuccessful()
        {
            isFinished = true;
            LoadingWidgetController.HideLoadingWidget();
            StopTimer();
            Release();
        }

        /// <summary>
        /// When the timer fires, CommandFailed runs, and its isFinished flag makes any later HTTP
        /// reply a no-op.
        /// </summary>
        public override void CommandTimeouted()
        {
            CommandFailed("Command GetDeviceIdsByGoogleIdCommand has timeouted.");
        }

        private void CommandFailed(string errorMessage)
        {
            // Uses the same cleanup as success, plus Fail and completing guest authentication on
            // the account.
            isFinished = true;
            LoadingWidgetController.HideLoadingWidget();
            PeakLogger.I(string.Format("Google Play Authentication: {0}", errorMessage));
            this.Fail();
            StopTimer();
            Release();
            AndroidThirdPartyAccount.GuestAuthenticationCompleted();
        }
    }
}
