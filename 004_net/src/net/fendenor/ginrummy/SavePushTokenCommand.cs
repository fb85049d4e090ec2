/*
 * Uploads the device's push token to the game server, once for each new token for each user.
 * Execute keeps the command alive and asks the push service for its ids. IdsAvailable then
 * compares the token with the one last saved in PlayerPrefs and either posts it or finishes. The
 * token is stored locally only after a successful server reply, so a failed upload is tried again
 * the next time the command runs. Every exit path, including the timeout, ends in CleanUp, which
 * stops the timer and releases the command.
 */
using System;
using net.fendenor.gaminglib.command;
using UnityEngine;
using net.fendenor.gaminglib.http;

namespace net.fendenor.ginrummy
{
    public class SavePushTokenCommand : AttributedCommand
    {
        public const string PUSH_TOKEN_KEY = "PeakPushToken_";

        [Inject]
        public IHttpClient httpClient { get; set; }

        [Inject]
        public UserModel userModel { get; set; }

        [Inject]
        public AppModel appModel { get; set; }

        [Inject]
        public IOneSignal oneSignal { get; set; }

        /// <summary>
        /// Holds the token that was sent, so the success handler stores exactly that value.
        /// </summary>
        private String oneSignalPushToken;

        public override void Execute()
        {
            // Retain stops the command from completing when Execute returns, because the answer
            // arrives later through a callback.
            Retain();
            StartTimer(10);
            oneSignal.GetIdsAvailable(IdsAvailable);
        }

        public override void CommandTimeouted()
        {
            logger.W("Save push token command timeout.");
            CleanUp();
        }

        public void CleanUp()
        {
            StopTimer();
            Release();
        }

        public void IdsAvailable(string playerId, string pushToken)
        {
            var userIdStr = userModel.user.uid.ToString();
            // The key is the prefix plus the user id. For user 42 it is PUSH_TOKEN_KEY + "42", so
            // each account on the device tracks its own token.
            var key = GetKey(userIdStr);
            var lastSavedPushToken = PlayerPrefs.GetString(key);
            if (pushToken != null && pushToken != lastSavedPushToken)
            {
                oneSignalPushToken = pushToken;
                SendPushToken(pushToken);
            }
            else
            {
                CleanUp();
            }
        }

        private void SendPushToken(string pushToken)
        {
            var httpRequest = new HttpRequest.PeakBuilder(appModel.SavePushTokenUrl, RequestMethod.POST)
                .AddHeader("token", appModel.web_token)
                .AddParameter("device_token", pushToken)
                .EnableLog()
                .Build();
            httpClient.Send(httpRequest, OnHttpSuccess, OnHttpError, null);
        }

        public void OnHttpSuccess(HttpResponse httpResponse)
        {
            var response = JsonUtility.FromJson<SavePushTokenHttpResponse>(httpResponse.Text);
            if (response.success)
            {
                var userIdStr = userModel.user.uid.ToString();
                PlayerPrefs.SetString(GetKey(userIdStr), oneSignalPushToken);  
            }
            CleanUp();
        }

        public void OnHttpError(HttpError error)
        {
            CleanUp();
        }

        public string GetKey(string userId)
        {
            return SavePushTokenCommand.PUSH_TOKEN_KEY + userId;
        }
    }

    public class SavePushTokenHttpResponse
    {
        public bool success;
    }
}
