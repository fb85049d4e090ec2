/*
 * Reports the OneSignal push identifiers, and once a notification setting, to the server. Execute
 * retains the command with a 10 second timer and asks OneSignal for the ids. When they arrive,
 * IdsAvailable posts them, passes the push token to Adjust and releases. A timeout only logs and
 * releases, without Fail, so the chain continues either way.
 */
using UnityEngine;
using net.fendenor.gaminglib.command;
using net.fendenor.gaminglib.http;

namespace net.fendenor.ginrummy
{
    public class SavePushDataCommand : AttributedCommand
    {
		public const string pushNotificationSettingKey = "PushNotificationSettingKey";

        [Inject]
        public IHttpClient HttpClient { get; set; }

        [Inject]
        public AppModel AppModel { get; set; }

        [Inject]
        public IOneSignal OneSignal { get; set; }

        [Inject]
        public SettingsModel SettingsModel { get; set; }

        public override void
        Execute()
        {
            this.Retain();
            this.StartTimer(10);
            this.OneSignal.GetIdsAvailable(this.IdsAvailable);
            this.SendNotificationSetting();
        }

        public void
        SendNotificationSetting()
        {
            // Runs once per install, with the PlayerPrefs key marking it done, and is skipped when
            // notifications are on. Reaching the request therefore means NotificationOn is false,
            // so 'push_notification' is sent as '0'.
            if (PlayerPrefs.HasKey(pushNotificationSettingKey) || this.SettingsModel.NotificationOn)
            {
                return;
            }

            // The key is saved before sending, so a failed request is not retried on later runs.
            PlayerPrefs.SetInt(pushNotificationSettingKey, 1);
            PlayerPrefs.Save();

            HttpRequest request = new HttpRequest.PeakBuilder(this.AppModel.NotificationSettingUrl, RequestMethod.POST)
                .AddHeader("token", this.AppModel.web_token)
                .AddFormField("push_notification", this.SettingsModel.NotificationOn ? "1" : "0")
                .EnableLog()
                .Build();

            this.HttpClient.Send(request);
        }

        public void
        IdsAvailable(string playerId, string pushToken)
        {
            // Arguments are passed in SendPushData's own order, token first.
            this.SendPushData(pushToken, playerId);
            com.adjust.sdk.Adjust.setDeviceToken(pushToken);
            this.CleanUp();
        }

        private void
        SendPushData(string pushToken, string playerId)
        {
            HttpRequest request = new HttpRequest.PeakBuilder(this.AppModel.SavePushTokenUrl, RequestMethod.POST)
                .AddHeader("token", this.AppModel.web_token)
                .AddParameter("device_token", pushToken)
                .AddParameter("onesignal_player_id", playerId)
                .EnableLog()
                .Build();

            this.HttpClient.Send(request);
        }

        public override void
        CommandTimeouted()
        {
            logger.W("Save push data command timeout.");
            this.CleanUp();
        }

        public void
        CleanUp()
        {
            this.StopTimer();
            this.Release();
        }
    }
}
