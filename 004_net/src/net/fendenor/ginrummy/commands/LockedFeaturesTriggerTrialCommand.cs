/*
 * Starts a trial for a locked feature by posting its name, with the web token header, to the
 * trigger-trial URL. On success the body is read as a FeaturesHttpWrapper and its feature list is
 * dispatched through FeatureUpdateResponseSignal; on error the message is logged. Either callback
 * releases the command retained in Execute.
 */
using UnityEngine;
using net.fendenor.gaminglib.http;
using net.fendenor.ginrummy.signals;
using net.fendenor.gaminglib.logger;
using net.fendenor.gaminglib.command;
using strange.extensions.command.impl;

namespace net.fendenor.ginrummy.commands {

    public class LockedFeaturesTriggerTrialCommand : Command {

        [Inject]
        public string featureName { get; set; }

        [Inject]
        public IHttpClient httpClient { get; set; }

        [Inject]
        public AppModel appModel { get; set; }

        [Inject]
        public FeatureUpdateResponseSignal featureUpdateResponseSignal { get; set; }

        [Inject]
        public IPeakLogger logger { get; set; }

        public override void Execute() {
            Retain();

            // The injected featureName is sent in a form field named events, unlike the id field
            // the buy command uses.
            HttpRequest httpRequest = new HttpRequest
                                .PeakBuilder(appModel.LockedFeaturesTriggerTrialUrl, RequestMethod.POST)
                                .AddHeader("token", appModel.web_token)
                                .AddFormField("events", featureName)
                                .EnableLog()
                                .Build();
            httpClient.Send(httpRequest, new SuccessCallback(HttpSuccess), new ErrorCallback(HttpError));
        }

        private void HttpSuccess(HttpResponse httpResponse) {
            FeaturesHttpWrapper parsedResponse = JsonUtility.FromJson<FeaturesHttpWrapper>(httpResponse.Text);
            featureUpdateResponseSignal.Dispatch(parsedResponse.features);
            Release();
        }

        private void HttpError(HttpError error) {
            logger.I("Locked Features Trigger Trial Command Error: " + error.Text);
            Release();
        }
    }
}
