/*
 * Requests the user's feature set over HTTP, with the web token in a "token" header. A parseable
 * reply is stored on the user model, and then UserFeaturesUpdatedSignal is dispatched. The command
 * is retained for the request and released on every path: an HTTP error, an empty or unparseable
 * reply, and success.
 */
using net.fendenor.gaminglib.http;
using net.fendenor.gaminglib.logger;
using net.fendenor.ginrummy.signals;
using strange.extensions.command.impl;
using System;
using UnityEngine;

namespace net.fendenor.ginrummy
{
    public class GetUserFeaturesCommand : Command
    {
        [Inject]
        public IHttpClient HttpClient { get; set; }

        [Inject]
        public AppModel AppModel { get; set; }

        [Inject]
        public IPeakLogger PeakLogger { get; set; }

        [Inject]
        public UserModel UserModel { get; set; }

        [Inject]
        public UserFeaturesUpdatedSignal UserFeaturesUpdatedSignal { get; set; }

        public override void Execute()
        {
            Retain();
            HttpRequest httpRequest = new HttpRequest.PeakBuilder(AppModel.GetUserFeaturesUrl, RequestMethod.GET)
                .AddHeader("token", AppModel.web_token)
                .EnableLog()
                .Build();
            HttpClient.Send(httpRequest, HttpSuccess, HttpError);
        }

        private void HttpSuccess(HttpResponse httpResponse)
        {
            // A null result means a missing response, empty text or a parse failure. In that case
            // the model and signal are left untouched.
            Features features = TryToParseSuccessResponse(httpResponse);
            if (features == null)
            {
                Release();
                return;
            }

            // The model is written before the signal, so listeners read the new features.
            UserModel.features = features;
            UserFeaturesUpdatedSignal.Dispatch();
            Release();
        }

        private void HttpError(HttpError error)
        {
            PeakLogger.I("Get User Features Query Error: " + error.Text);
            Release();
        }

        /// <summary>
        /// Returns null at once for a null response or empty text. It also returns null, after
        /// logging a warning, when parsing throws.
        /// </summary>
        private Features TryToParseSuccessResponse(HttpResponse httpResponse)
        {
            if (httpResponse == null || String.IsNullOrEmpty(httpResponse.Text))
            {
                return null;
            }

            Features features = null;
            try
            {
                features = JsonUtility.FromJson<FeaturesHttpWrapper>(httpResponse.Text).features;
            }
            catch(Exception)
            {
                PeakLogger.W("Locked features query response can not be parsed.");
            }

            return features;
        }
    }
}
