/*
 * Reports a purchase to the server with a GET to the purchase endpoint that carries the web token.
 * It parses the reply as FeaturesHttpWrapper and dispatches its features through
 * FeatureUpdateResponseSignal; errors are only logged.
 */
using strange.extensions.command.impl;
using net.fendenor.gaminglib.http;
using net.fendenor.gaminglib.logger;
using net.fendenor.ginrummy.signals;
using UnityEngine;

namespace net.fendenor.ginrummy.billing
{
    public class HttpPurchaseNotifyCommand : Command
    {
        private const string ENDPOINT = "game_event/purchase";

        [Inject]
        public AppModel appModel { get; set; }

        [Inject]
        public IHttpClient httpClient { get; set; }

        [Inject]
        public IPeakLogger logger { get; set; }

        [Inject]
        public FeatureUpdateResponseSignal featureUpdateSignal { get; set; }

        public override void Execute()
        {
            // HttpHost is joined to the path without a separator, so it must end with "/".
            HttpRequest request = new HttpRequest.PeakBuilder(appModel.HttpHost + ENDPOINT, RequestMethod.GET)
                .AddHeader("token", appModel.web_token)
                .EnableLog()
                .Build();

            httpClient.Send(request,
                (HttpResponse response) => {
                    FeaturesHttpWrapper responseObject = JsonUtility.FromJson<FeaturesHttpWrapper>(response.Text);
                    featureUpdateSignal.Dispatch(responseObject.features);
                },
                (HttpError error) => {
                    logger.E("HttpPurchaseNotifyCommand Error: " + error.Text);
                },
                null);
        }
    }
}
