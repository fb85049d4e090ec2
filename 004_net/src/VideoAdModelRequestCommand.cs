/*
 * Fetches video ad data over HTTP with the app's web token in a "token" header, parses the JSON
 * body into VideoData, stores it in the video ad model and then announces the update by signal.
 * Retain keeps the command alive after Execute returns, until one of the two callbacks runs
 * Release.
 */
using UnityEngine;
using strange.extensions.command.impl;
using net.fendenor.gaminglib.http;
using net.fendenor.gaminglib.logger;
using net.fendenor.ginrummy;
using net.fendenor.ginrummy.signals;

public class VideoAdModelRequestCommand : Command {

    #region Injections

    [Inject]
    public IHttpClient httpClient { get; set; }

    [Inject]
    public IPeakLogger logger { get; set; }

    [Inject]
    public AppModel appModel { get; set; }

    [Inject]
    public VideoAdModel videoAdModel { get; set; }

    [Inject]
    public AdDataUpdatedSignal adDataUpdatedSignal { get; set; }

    #endregion

    public override void Execute() {
    Retain();
        HttpRequest request = new HttpRequest.PeakBuilder(appModel.VideoAdUrl, RequestMethod.GET)
    .AddHeader("token", appModel.web_token)
    .EnableLog()
    .Build();

 httpClient.Send(request, HttpSuccess, HttpError, null);
    }

    void HttpSuccess(HttpResponse response)
    {
        try
        {
        VideoData parsedResult = JsonUtility.FromJson<VideoData>(response.Text);
    videoAdModel.Update(parsedResult);
            adDataUpdatedSignal.Dispatch();
        }
        catch (System.Exception)
        {
            logger.W("DailyBonus response can not be parsed.");
        }
    // Release sits after the try/catch, so both a parsed body and a body that fails to parse end
    // the command.
    Release();
    }

        void HttpError(HttpError error)
        {
    logger.I("Daily Bonus Error: " + error.Text);
    Release();
    }

}
