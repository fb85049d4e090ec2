/*
 * Reads pending launch data and, when it carries a campaign payload, reports it to the server and
 * shows the reward notification. Deep link data takes priority: it is parsed first, and only a
 * 'campaign_url' link with a 'data' parameter leads to a request. Otherwise push notification data
 * is checked. There a 'data' value also triggers the request, and a user message type sets the
 * inbox flags so the messages open. The command is not retained, so the HTTP callbacks run after
 * Execute has returned.
 */
using net.fendenor.ginrummy.analytics;
using net.fendenor.ginrummy.signals;
using net.fendenor.gaminglib.http;
using net.fendenor.gaminglib.logger;
using strange.extensions.command.impl;
using UnityEngine;

namespace net.fendenor.ginrummy
{
    public class ProcessDeepLinkDataCommand : Command
    {
        
        private const string ENDPOINT = "event";

        private const string notificationTypeKey = "notif_type";

        private const string userMessageKey = "user_message";

        /// <summary>
        /// Mirror of the server's JSON reply for JsonUtility. Fields keep their JSON names, and
        /// fields absent from the reply keep their defaults of 0 or null.
        /// </summary>
        private struct CampaignUrlResponse
        {
            public int status;
            public long chips;
            public string type;
            public string error;
        }
        
        [Inject]
        public IDeepLinkManager deepLinkManager { get; set; }

        [Inject]
        public AppModel appModel { get; set; }
        
        [Inject]
        public IHttpClient httpClient { get; set; }
        
        [Inject]
        public IPeakLogger logger { get; set; }
        
        [Inject]
        public ShowCampaignNotificationSignal showCampaignNotificationSignal { get; set; }

        [Inject]
        public InboxMessageModel inboxMessageModel { get; set; }

        [Inject]
        public INotificationService notificationService { get; set; }

        public override void Execute()
        {
            deepLinkManager.Parse();
            if (deepLinkManager.HasData)
            {
                logger.I("Proccessing DeepLink Data: " + deepLinkManager.Url, null);
                string data = null;
                // A deep link to any other URL, or one without 'data', is only logged.
                if(deepLinkManager.Url == "campaign_url" &&
                    deepLinkManager.Parameters.TryGetValue("data", out data)) 
                {
                    SendCampaignUrlRequest(data);
                }
            }
            else if (notificationService.HasData)
            {
                logger.I("Proccessing OneSignal Additional Data", null);
                var data = notificationService.GetData<string>("data");

                if (data != null)
                {
                    SendCampaignUrlRequest(data);
                    // A campaign payload takes precedence over the message type, so the inbox
                    // flags are left untouched.
                    return;
                }

                var notifType = notificationService.GetData<string>(notificationTypeKey);
                // shouldCheckDeeplink is cleared here, so a later run with the same notification
                // data does not set shouldOpenMessages again.
                if (notifType != null && notifType.Equals(userMessageKey) && inboxMessageModel.shouldCheckDeeplink)
                {
                    inboxMessageModel.shouldCheckDeeplink = false;
                    inboxMessageModel.shouldOpenMessages = true;
                }
            }
            else
            {
                logger.I("No DeepLink Data Exists", null);
            }
        }
        
        private void SendCampaignUrlRequest(string data) 
        {
            // GET to the host plus 'event', authenticated with the web token header and carrying
            // the payload unchanged as the 'data' parameter.
            HttpRequest request = new HttpRequest.PeakBuilder(appModel.HttpHost + ENDPOINT, RequestMethod.GET)
                .AddHeader("token", appModel.web_token)
                .AddParameter("data", data)
                .EnableLog()
                .Build();

            SuccessCallback successCallback = (HttpResponse response) => 
            {
                // A reply whose text contains 'error' anywhere is dropped without parsing or
                // logging.
                if(!response.Text.Contains("error"))
                {
                    var campaignUrlResponse = JsonUtility.FromJson<CampaignUrlResponse>(response.Text);

                    // Only the two click event types show the notification, passing status and
                    // chip amount. Other types are ignored.
                    if (campaignUrlResponse.type == "campaign_click_event" ||
                        campaignUrlResponse.type == "notification_click_event")
                    {
                        showCampaignNotificationSignal.Dispatch(campaignUrlResponse.status, campaignUrlResponse.chips);
                    }
                }
            };

            ErrorCallback errorCallback = (HttpError error) => 
            {
                logger.E("HttpLevelUpNotifyCommand Error: " + error.Text, null);
            };

            httpClient.Send(request, successCallback, errorCallback);
        }
    }
}
