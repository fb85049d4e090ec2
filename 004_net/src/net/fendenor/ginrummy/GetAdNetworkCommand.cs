/*
 * Fetches the video ad flags from the ad network URL and stores them in the video ad model. The
 * command is retained while the GET is in flight and released in either callback. On an HTTP error
 * both flags are set to false.
 */
using net.fendenor.gaminglib.http;
using strange.extensions.command.impl;
using UnityEngine;

namespace net.fendenor.ginrummy
{
    public class GetAdNetworkCommand : Command
    {
        [Inject]
        public IHttpClient httpClient { get; set; }

        [Inject]
        public net.fendenor.gaminglib.logger.IPeakLogger logger { get; set; }

        [Inject]
        public AppModel appModel { get; set; }

        [Inject]
        public VideoAdModel videoAdModel { get; set; }

        public override void Execute()
        {
            // Retain keeps the command alive after Execute returns, until HttpSuccess or HttpError
            // calls Release.
            Retain();
            HttpRequest httpRequest = new HttpRequest.PeakBuilder(appModel.VideoAdNetworkUrl, RequestMethod.GET).EnableLog().Build();
            httpClient.Send(httpRequest, new SuccessCallback(HttpSuccess),new ErrorCallback(HttpError));
        }

        private void HttpSuccess(HttpResponse response)
        {
            AdNetworkResponse adNetworkResponse = JsonUtility.FromJson<AdNetworkResponse>(response.Text);
            videoAdModel.showBannedUserAd = adNetworkResponse.banned_user_ad;
            videoAdModel.showForceUpdateAd = adNetworkResponse.force_update_ad;
            Release();
        }

        private void HttpError(HttpError error)
        {
            logger.I("Get Ad Network Error: " + error.Text);
            videoAdModel.showBannedUserAd = false;
            videoAdModel.showForceUpdateAd = false;
            Release();
        }
    }

    /// <summary>
    /// JsonUtility fills a new instance, so a flag absent from the JSON keeps its initial value of
    /// false.
    /// </summary>
    [System.Serializable]
    public class AdNetworkResponse
    {
        public bool banned_user_ad = false;
        public bool force_update_ad = false;   
    }
}
