/*
 * Requests the wheel of fortune gift endpoint with the web token and forwards the features list
 * from the JSON reply through the feature update signal; an HTTP error is only logged. The command
 * calls neither Retain nor Release, so it does not hold itself open for the reply.
 */
using strange.extensions.command.impl;
using net.fendenor.gaminglib.http;
using UnityEngine;
using net.fendenor.gaminglib.logger;
using net.fendenor.ginrummy.signals;

namespace net.fendenor.ginrummy {
  public class WheelOfFortuneGiftCommand : Command {

    #region Injections
    [Inject] public IHttpClient httpClient { get; set; }
    [Inject] public AppModel appModel { get; set; }
    [Inject] public FeatureUpdateResponseSignal featureUpdateResponseSignal { get; set; }
    [Inject] public IPeakLogger logger { get; set; }
    #endregion
    
    public override void Execute() {
      HttpRequest request = new HttpRequest.PeakBuilder(appModel.WheelOfFortuneGiftUrl, RequestMethod.GET)
          .AddHeader("token", appModel.web_token)
          .EnableLog()
          .Build();

      httpClient.Send(request, delegate(HttpResponse response) { 
        FeaturesHttpWrapper wrapper = JsonUtility.FromJson<FeaturesHttpWrapper>(response.Text);
        featureUpdateResponseSignal.Dispatch(wrapper.features);
      }, delegate (HttpError error) {
        logger.E("WheelOfFortuneGiftCommand Error: " + error.Text);
      });
    }
  }
}
