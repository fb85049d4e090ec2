/*
 * Fetches the user's push-notification friend list over HTTP with the web token, showing a loading
 * widget while waiting. The reply JSON is parsed into a PushNotificationListResponse and
 * dispatched. A failed request dispatches null, which the mediator treats as a reason to close the
 * view.
 */
using net.fendenor.ginrummy.signals;
using net.fendenor.gaminglib.http;
using strange.extensions.command.impl;
using UnityEngine;

namespace net.fendenor.ginrummy.commands
{
    public class PushNotificationListRequestCommand : Command
    {
        [Inject] public AppModel AppModel { get; set; }
        [Inject] public IHttpClient HttpClient { get; set; }
        [Inject] public PushNotificationListResponseSignal PushNotificationListResponseSignal { get; set; }
        [Inject] public LoadingWidgetController LoadingWidgetController { get; set; }
        
        public override void Execute()
        {
            LoadingWidgetController.ShowLoadingWidget(15f, 0.3f);
            var request = new HttpRequest.PeakBuilder(AppModel.HttpHost + "push_notification/friends/get", RequestMethod.GET)
                .AddHeader("token", AppModel.web_token)
                .EnableLog()
                .Build();
            
            HttpClient.Send(request, apiResponse =>
            {
                LoadingWidgetController.HideLoadingWidget();
                
                // JsonUtility fills a new object from the body; the mediator passes its data list
                // straight to the view.
                var response = JsonUtility.FromJson<PushNotificationListResponse>(apiResponse.Text);
                PushNotificationListResponseSignal.Dispatch(response);
            },
            error =>
            {
                LoadingWidgetController.HideLoadingWidget();
                PushNotificationListResponseSignal.Dispatch(null);
            });
        }
    }
}
