/*
 * Asks the server for the device ids linked to the Android account's id. It shows a loading widget
 * while waiting and bounds the wait with the attributed command's timer. On success the parsed
 * list is stored on the account. Every failure goes through CommandFailed: an HTTP error, a null
 * parse, an exception or a timeout. CommandFailed marks the command failed and completes guest
 * authentication on the account. Both endings hide the widget, stop the timer and release the
 * retained command.
 */
using net.fendenor.gaminglib.build;
using net.fendenor.gaminglib.command;
using net.fendenor.gaminglib.http;
using net.fendenor.gaminglib.logger;
using net.fendenor.gaminglib.util;
using net.fendenor.gaminglib;
using strange.extensions.command.impl;
using UnityEngine;

namespace net.fendenor.ginrummy
{
    public class GetDeviceIdsByGoogleIdCommand : AttributedCommand
    {

        [Inject]
        public AndroidThirdPartyAccount AndroidThirdPartyAccount { get; set; }

        [Inject]
        public AppModel AppModel { get; set; }

        [Inject]
        public IHttpClient HttpClient { get; set; }

        [Inject]
        public IPeakLogger PeakLogger { get; set; }

        [Inject]
        public LoadingWidgetController LoadingWidgetController { get; set; }

        override public void Execute()
        {
            // Retain comes first so the command outlives Execute until CommandSuccessful or
            // CommandFailed releases it.
            Retain();
            StartTimer(30);
            SendDeviceIdRequest();
            LoadingWidgetController.ShowLoadingWidget();
        }

        private void SendDeviceIdRequest()
        {
            string googleUserId = AndroidThirdPartyAccount.AccountId;
            // The hash is the MD5 of a fixed prefix followed by the account id, and it is sent in
            // the form next to the id.
            string hash = CommonUtil.GetMD5FromString("YOUR_HASH_SALT" + googleUserId);

            HttpRequest getIdsRequest = new HttpRequest.PeakBuilder(AppModel.GoogleDeviceIdsUrl, RequestMethod.POST)
                    .AddFormField("google_id", googleUserId)
                    .AddFormField("hash", hash)
                    .EnableLog()
                    .Build();

            HttpClient.Send(getIdsRequest, OnRequestSuccess, OnRequestFail);
            PeakLogger.I("Device ids are requested by using googleID: " + googleUserId);
        }

        private void OnRequestFail(HttpError error)
        {
            CommandFailed(error.Text);
        }

        private void OnRequestSuccess(HttpResponse response)
        {
            try
            {
                DeviceIdGoogleIdPairContainer deviceIds = JsonUtility.FromJson<DeviceIdGoogleIdPairContainer>(response.Text);

                // A null parse result counts as a failure, and the raw response text goes into the
                // log message.
                if (deviceIds == null)
                {
                    CommandFailed("Error while parsing: " + response.Text);
                    return;
                }

                AndroidThirdPartyAccount.deviceIds = deviceIds;
                CommandSuccessful();
            }
            catch (System.Exception e)
            {
                // An exception thrown while parsing or storing also ends in CommandFailed, with
                // both the exception message and the response text logged.
                CommandFailed(e.Message + " | Response was: " + response.Text);
            }
        }

        private void CommandSuccessful()
        {
            LoadingWidgetController.HideLoadingWidget();
            StopTimer();
            Release();
        }

        /// <summary>
        /// When the timer fires, the timeout is treated like any other failure.
        /// </summary>
        public override void CommandTimeouted()
        {
            CommandFailed("Command GetDeviceIdsByGoogleIdCommand has timeouted.");
        }

        private void CommandFailed(string errorMessage)
        {
            LoadingWidgetController.HideLoadingWidget();
            PeakLogger.I(string.Format("Google Play Authentication: {0}", errorMessage));
            // Fail flags the command as failed before the timer is stopped and the command is
            // released. Guest authentication on the account is completed last.
            this.Fail();
            StopTimer();
            Release();
            AndroidThirdPartyAccount.GuestAuthenticationCompleted();
        }
    }
}
