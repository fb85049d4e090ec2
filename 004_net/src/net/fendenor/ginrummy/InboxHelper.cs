/*
 * Sends coin gifts to friends through Facebook app requests, reports them to the backend, and
 * collects inbox rewards over HTTP. SendCoinsRequest splits the uid list into batches of at most
 * 50 and sends them one after another. For each batch, the Facebook result is checked, and on
 * success the request id and uids are posted to the invite-reward URL; the parsed JSON goes to the
 * caller's callback. The collect and level-up calls post ids to the inbox collect endpoint and
 * call back only when the parsed reply reports success.
 */
using System;
using net.fendenor.gaminglib.facebook;
using net.fendenor.gaminglib.http;
using net.fendenor.gaminglib.logger;
using UnityEngine;

namespace net.fendenor.ginrummy
{
    public class InboxHelper
    {
        public delegate void SendCoinsCallback(SendCoinsResponse response, string[] uids);
        public delegate void CollectCoinsCallback(CollectCoinsResponse response);

        /// <summary>
        /// Most uids sent in one Facebook app request.
        /// </summary>
        private const int FacebookUidAppRequestLimit = 50;

        [Inject]
        public AppModel appModel { get; set; }

        [Inject]
        public IHttpClient httpClient { get; set; }

        [Inject]
        public UserModel userModel { get; set; }

        [Inject]
        public FacebookHelper facebookHelper { get; set; }

        [Inject]
        public IPeakLogger logger { get; set; }

        [Inject]
        public INotificationManager NotificationManager { get; set; }

        public void SendCoinsRequest(SendCoinsCallback callback, params string[] uids) {
            if (uids == null || uids.Length == 0) {
                return;
            }

            int neededRequests = uids.Length;

            if (neededRequests <= FacebookUidAppRequestLimit) {
                facebookHelper.SendCoinsRequest(uids, result => HandleSendChipsAppResponse(result, uids, callback));
            }
            else {
                // The last 50 uids form this batch and the rest is sent only after this batch's
                // Facebook result arrives. Example: 120 uids go out as 70-119, then 20-69, then
                // 0-19, with the callback run per batch.
                var batchUids = new string[FacebookUidAppRequestLimit];
                Array.Copy(uids, neededRequests - FacebookUidAppRequestLimit, batchUids, 0, FacebookUidAppRequestLimit);
                // Array.Resize gives the local variable a new, shorter array; the caller's array
                // is left as it was.
                Array.Resize(ref uids, neededRequests - FacebookUidAppRequestLimit);
                facebookHelper.SendCoinsRequest(batchUids, result => {
                    HandleSendChipsAppResponse(result, batchUids, callback);
                    this.SendCoinsRequest(callback, uids);
                });
            }
        }

        private void HandleSendChipsAppResponse(Facebook.Unity.IAppRequestResult result, string[] uids, SendCoinsCallback callback) {
            SendCoinsResponse fbResponse = HandleFacebookSendChipsAppResponse(result);

            // A Facebook failure is logged and reported with the uids, and nothing is posted to
            // the backend.
            if (!fbResponse.success) {
                logger.W(fbResponse.error);
                if (callback != null) {
                    callback(fbResponse, uids);
                }
                return;
            }

            // send chips request data to backend
            string uidsData = string.Empty;
            // Joins uids with commas, e.g. [a, b] becomes "a,b," and then "a,b".
            for (int i = 0; i < uids.Length; i++) {
                uidsData += uids[i] + ",";
            }
            uidsData = uidsData.TrimEnd(',');

            string url = appModel.InviteRewardUrl;
            var httpRequest = new HttpRequest.PeakBuilder(url, RequestMethod.POST)
                .AddHeader("token", appModel.web_token)
                .AddFormField("type", "send_chips")
                .AddFormField("request_id", result.RequestID)
                .AddFormField("uids", uidsData)
                .EnableLog()
                .Build();

            // No error callback is passed, so this runs only when an HTTP response arrives. The
            // callback then gets the backend's parsed reply in place of the Facebook result, and
            // the uids are recorded as unsendable only if the reply reports success with no error.
            httpClient.Send(httpRequest, delegate(HttpResponse response) {
                fbResponse = JsonUtility.FromJson<SendCoinsResponse>(response.Text);
                if (fbResponse.success && fbResponse.error == null) {
                    userModel.unsendableFriends.AddRange(uids);
                }
                if (callback != null) {
                    callback(fbResponse, uids);
                }
            });
        }

        private SendCoinsResponse HandleFacebookSendChipsAppResponse(Facebook.Unity.IAppRequestResult result) {
            // Starts as success. The checks run in order and the first failure sets success false
            // with its message; a Facebook error also shows a notification to the user.
            var response = new SendCoinsResponse() {success = true};
            if (result == null) {
                response.success = false;
                response.error = "No result received from Facebook AppRequest.";
            }
            else if (result.Cancelled) {
                response.success = false;
                response.error = "Facebook AppRequest is cancelled by user.";
            }
            else if (!String.IsNullOrEmpty(result.Error)) {
                response.success = false;
                response.error = string.Format("Error on Facebook AppRequest: {0}", result.Error);
                this.NotificationManager.ShowNotification("Failed to send chips, if the problem persists please try to logging out and logging back in. Logout can be found in Settings menu.");
            }
            else if (result.RequestID == null) {
                response.success = false;
                response.error = "No requestID is received from Facebook AppRequest";
            }
            return response;
        }

        /// <summary>
        /// The same comma join builds the ids field, e.g. ("12", "34") gives "12,34"; an empty list
        /// sends an empty field.
        /// </summary>
        public void CollectCoinsRequest(CollectCoinsCallback callback, params string[] uids) {
            string idArray = string.Empty;
            for (int i = 0; i < uids.Length; i++) {
                idArray += uids[i] + ",";
            }
            idArray = idArray.TrimEnd(',');

            string url = appModel.HttpHost + "inbox/collect";
            var httpRequest = new HttpRequest.PeakBuilder(url, RequestMethod.POST)
                .AddHeader("token", appModel.web_token)
                .AddFormField("ids", idArray)
                .EnableLog()
                .Build();

            httpClient.Send(httpRequest, delegate(HttpResponse httpResponse) {
                var response = JsonUtility.FromJson<CollectCoinsResponse>(httpResponse.Text);
                // A reply whose success is false reaches no callback.
                if (callback != null && response.success) {
                    callback(response);
                }
            });
        }
        
        /// <summary>
        /// Posts a single event id to the same collect endpoint, with watched_ads sent as "1" or
        /// "0".
        /// </summary>
        public void LevelUpRequest(CollectCoinsCallback callback, string eventId, bool watchedAd) {
            string url = appModel.HttpHost + "inbox/collect";
            var httpRequest = new HttpRequest.PeakBuilder(url, RequestMethod.POST)
                .AddHeader("token", appModel.web_token)
                .AddFormField("ids", eventId)
                .AddFormField("watched_ads", watchedAd ? "1" : "0")
                .EnableLog()
                .Build();

            httpClient.Send(httpRequest, delegate(HttpResponse httpResponse) {
                var response = JsonUtility.FromJson<CollectCoinsResponse>(httpResponse.Text);
                if (callback != null && response.success) {
                    callback(response);
                }
            });
        }
    }
}
