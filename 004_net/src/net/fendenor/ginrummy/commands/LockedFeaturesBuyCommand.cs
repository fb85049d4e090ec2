/*
 * Buys a locked feature by posting its id, with the web token header, to the buy URL, and keeps
 * the command alive until the HTTP callback. A parsed response with no error, or with
 * ALREADY_TAKEN, counts as a purchase. A missing, unparsable or otherwise failed response
 * dispatches the failure signal, and in that case the success callback also shows an error popup.
 * Release runs on every callback path.
 */
using UnityEngine;
using net.fendenor.gaminglib.http;
using ErrorCallback = net.fendenor.gaminglib.http.ErrorCallback;
using net.fendenor.ginrummy.signals;
using net.fendenor.gaminglib.logger;
using net.fendenor.gaminglib.command;

using TMPro;
using net.fendenor.gaminglib.facebook;
using net.fendenor.gaminglib;
using System;
using strange.extensions.command.impl;

namespace net.fendenor.ginrummy.commands {

    public class LockedFeaturesBuyCommand : Command {

        /// <summary>
        /// Server error value treated as success, so buying a feature already taken still
        /// dispatches the purchased signal.
        /// </summary>
        private const string alreadyTakenError = "ALREADY_TAKEN";

        [Inject]
        public string featureId { get; set; }

        [Inject]
        public IHttpClient httpClient { get; set; }

        [Inject]
        public IPeakLogger logger { get; set; }

        [Inject]
        public AppModel appModel { get; set; }

        [Inject]
        public UserModel userModel { get; set; }

        [Inject]
        public IPopupManager popupManager { get; set; }

        [Inject]
        public LockedFeaturesPurchasedSignal lockedFeaturesPurchasedSignal { get; set; }

        [Inject]
        public LockedFeaturesPurchaseFailedSignal lockedFeaturesPurchaseFailedSignal { get; set; }

        public override void Execute() {
            // Retain keeps the command from being released before the asynchronous HTTP callbacks
            // run; each callback calls Release.
            Retain();

            HttpRequest httpRequest = new HttpRequest
                                .PeakBuilder(appModel.LockedFeaturesBuyUrl, RequestMethod.POST)
                                .AddHeader("token", appModel.web_token)
                                .AddFormField("id", featureId)
                                .EnableLog()
                                .Build();
            httpClient.Send(httpRequest, new SuccessCallback(HttpSuccess), new ErrorCallback(HttpError));
        }

        private void HttpSuccess(HttpResponse httpResponse) {
            LockedFeatureBuyResponse parsedResponse = TryToParseSuccessResponse(httpResponse);
            // A null result covers both an empty body and a body that JsonUtility could not parse.
            if (parsedResponse == null) {
                lockedFeaturesPurchaseFailedSignal.Dispatch();
                DisplayErrorPopup();
            } else if (string.IsNullOrEmpty(parsedResponse.error) || parsedResponse.error.Equals(alreadyTakenError)) {
                lockedFeaturesPurchasedSignal.Dispatch();
            } else {
                logger.I("Locked Features Buy Error: " + parsedResponse.error);
                lockedFeaturesPurchaseFailedSignal.Dispatch();
                DisplayErrorPopup();
            }

            Release();
        }

        /// <summary>
        /// Transport errors are logged and dispatch the failure signal but show no popup.
        /// </summary>
        private void HttpError(HttpError error) {
            logger.I("Locked Features Buy Http Error: " + error.Text);
            lockedFeaturesPurchaseFailedSignal.Dispatch();
            Release();
        }

        /// <summary>
        /// Returns null instead of throwing. A null response or empty text short-circuits, and any
        /// exception from JsonUtility is caught and logged as a warning.
        /// </summary>
        private LockedFeatureBuyResponse TryToParseSuccessResponse(HttpResponse httpResponse) {
            if (httpResponse == null || string.IsNullOrEmpty(httpResponse.Text)) {
                return null;
            }

            LockedFeatureBuyResponse parsedResponse = null;
            try {
                parsedResponse = JsonUtility.FromJson<LockedFeatureBuyResponse>(httpResponse.Text);
            } catch (Exception) {
                logger.W("Locked features query response can not be parsed.");
            }
            return parsedResponse;
        } 

        private void DisplayErrorPopup() {
            InfoPopup popup = popupManager.GetInfoPopup();
            // If the popup manager has no info popup to give, no error is shown.
            if (popup == null) {
                return;
            }

            popup.headerText.text = "ERROR!";
            popup.infoText.text = "Can not get response from server. Please try again later.";
            popup.SetButtonText("OK");
            popup.defaultAction = null;
            popup.Present();
        }
    }
}
