/*
 * Tells the server the injected level with a GET to HttpHost plus the level_up endpoint, sending
 * the web token header and the level as a parameter. If the reply text does not contain "error",
 * it is parsed as a features wrapper and its features are dispatched on
 * FeatureUpdateResponseSignal. HTTP errors are only logged. The command is never retained, so the
 * callbacks are plain delegates that release nothing.
 */
using net.fendenor.gaminglib.http;
using net.fendenor.ginrummy.signals;
using strange.extensions.command.impl;
using UnityEngine;

namespace net.fendenor.ginrummy
{
    public class HttpLevelUpNotifyCommand : Command
    {
        private const string ENDPOINT = "game_event/level_up";

        [Inject]
        public int level { get; set; }

        [Inject]
        public AppModel appModel { get; set; }

        [Inject]
        public IHttpClient httpClient { get; set; }

        [Inject]
        public net.fendenor.gaminglib.logger.IPeakLogger logger { get; set; }

        [Inject]
        public FeatureUpdateResponseSignal featureUpdateSignal { get; set; }

        public override void Execute()
        {
            // ENDPOINT has no leading slash, so it is appended directly after HttpHost.
            HttpRequest httpRequest = new HttpRequest.PeakBuilder(appModel.HttpHost + ENDPOINT, RequestMethod.GET)
            .AddHeader("token", appModel.web_token)
            .AddParameter("level", level.ToString())
            .EnableLog()
            .Build();

            SuccessCallback success = delegate(HttpResponse response)
            {
                // The substring "error" anywhere in the body, including inside a value, skips
                // parsing and the dispatch.
                if (!response.Text.Contains("error"))
                {
                    FeaturesHttpWrapper featuresWrapper = JsonUtility.FromJson<FeaturesHttpWrapper>(response.Text);
                    featureUpdateSignal.Dispatch(featuresWrapper.features);
                }
            };

            ErrorCallback error = delegate(HttpError httpError)
            {
                logger.E("HttpLevelUpNotifyCommand Error: " + httpError.Text);
            };

            httpClient.Send(httpRequest, success, error);
        }
    }
}
