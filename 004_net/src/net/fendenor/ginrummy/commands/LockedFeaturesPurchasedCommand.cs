/*
 * Fetches the purchased locked features with a GET carrying the web token and broadcasts the
 * returned feature list through FeatureUpdateResponseSignal. Errors are only logged.
 */
using UnityEngine;
using net.fendenor.gaminglib.http;
using net.fendenor.gaminglib.logger;

using net.fendenor.ginrummy.signals;
using strange.extensions.command.impl;

namespace net.fendenor.ginrummy.commands {
    public class LockedFeaturesPurchasedCommand : Command {

        [Inject]
        public IHttpClient httpClient { get; set; }

        [Inject]
        public AppModel appModel { get; set; }

        [Inject]
        public FeatureUpdateResponseSignal featureUpdateResponseSignal { get; set; }
        
        [Inject]
        public IPeakLogger logger { get; set; }

        public override void Execute() {
            // Retained so the command survives until one of the HTTP callbacks calls Release.
            Retain();

            HttpRequest httpRequest = new HttpRequest
                                    .PeakBuilder(appModel.LockedFeaturesPurchasedUrl, RequestMethod.GET)
                                    .AddHeader("token", appModel.web_token)
                                    .EnableLog()
                                    .Build();
            httpClient.Send(httpRequest, new SuccessCallback(HttpSuccess), new ErrorCallback(HttpError));
        }

        private void HttpSuccess(HttpResponse httpResponse) {
            // The body is read as a FeaturesHttpWrapper, and only its features member is passed to
            // listeners.
            FeaturesHttpWrapper parsedResponse = JsonUtility.FromJson<FeaturesHttpWrapper>(httpResponse.Text);
            featureUpdateResponseSignal.Dispatch(parsedResponse.features);
            Release();
        }

        private void HttpError(HttpError error) {
            logger.I("Locked Features Purchased Command Error: " + error.Text);
            Release();
        }
    }
}
