/*
 * Queries the user's locked-feature state with a GET carrying the web token and, when the body
 * parses, stores it on UserModel.lockedFeatures. A missing or unparsable body leaves the stored
 * value untouched, and HTTP errors are only logged. The command stays retained until one of the
 * callbacks releases it.
 */
using System;
using UnityEngine;
using net.fendenor.gaminglib.http;
using net.fendenor.gaminglib.command;
using net.fendenor.gaminglib.logger;
using strange.extensions.command.impl;

namespace net.fendenor.ginrummy.commands {
    
    public class LockedFeaturesQueryCommand : Command {

        [Inject]
        public IHttpClient httpClient { get; set; }

        [Inject]
        public IPeakLogger logger { get; set; }

        [Inject]
        public AppModel appModel { get; set; }

        [Inject]
        public UserModel userModel { get; set; }

        public override void Execute() {
            Retain();

            HttpRequest httpRequest = new HttpRequest
                                .PeakBuilder(appModel.LockedFeaturesQueryUrl, RequestMethod.GET)
                                .AddHeader("token", appModel.web_token)
                                .EnableLog()
                                .Build();
            httpClient.Send(httpRequest, new SuccessCallback(HttpSuccess), new ErrorCallback(HttpError));
        }

        private void HttpSuccess(HttpResponse httpResponse) {
            LockedFeatures parsedResponse = TryToParseSuccessResponse(httpResponse);
            // The early return keeps the previous lockedFeatures when nothing usable arrived;
            // Release is still called.
            if (parsedResponse == null) {
                Release();
                return;
            }

            userModel.lockedFeatures = parsedResponse;
            Release();
        }

        private void HttpError(HttpError error) {
            logger.I("Locked Features Query Error: " + error.Text);
            Release();
        }

        /// <summary>
        /// Same contract as the buy command's parser: null for a null or empty response and for any
        /// exception JsonUtility throws, which is logged as a warning.
        /// </summary>
        private LockedFeatures TryToParseSuccessResponse(HttpResponse httpResponse) {
            if (httpResponse == null || string.IsNullOrEmpty(httpResponse.Text)) {
                return null;
            }

            LockedFeatures parsedResponse = null;
            try {
                parsedResponse = JsonUtility.FromJson<LockedFeatures>(httpResponse.Text);
            } catch (Exception) {
                logger.W("Locked features query response can not be parsed.");
            }
            return parsedResponse;
        } 
    }
}
