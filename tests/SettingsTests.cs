/*
 * Each test logs in as a guest or starts the session first, then drives a settings view, a signal
 * or an opened push notification and runs the session until the change shows. Server-side account
 * and world state is read only inside a lock on World.Sync. The settings test checks the sound and
 * notification switches against the model, PlayerPrefs, the push tags and the server account. The
 * push tests cover the ids and opt-out sent after login, a local notification while paused, and
 * deep links that pay once per distinct link.
 */
using System.Collections.Generic;
using GinRummy.GameServer;
using net.fendenor.ginrummy;
using net.fendenor.ginrummy.signals;
using UnityEngine;
using Xunit;

namespace GinRummy.Tests
{
    /// <summary>
    /// Settings, push and deep links, each started as the player or the server
    /// starts it, after a guest login.
    /// </summary>
    public class SettingsTests : GameTest
    {
        /// <summary>
        /// Short bot join and game start delays let a table that Play Now opens fill and start its
        /// round within the session's run limits.
        /// </summary>
        public SettingsTests()
        {
            session.Server.World.BotJoinSeconds = 0.1;
            session.Server.World.GameStartSeconds = 0.1;
        }

        [Fact]
        public void SettingsSwitchesSaveTheChoiceAndTheNotificationSwitchTellsPushAndServer()
        {
            session.LoginAsGuest();
            Account account = session.ServerAccount();
            SettingsModel settings = session.Get<SettingsModel>();
            SettingsContextView scene = session.AddView<SettingsContextView>();
            GameObject screen = new GameObject("SettingsView");
            screen.transform.SetParent(scene.transform, false);
            screen.AddComponent<Canvas>();
            screen.AddComponent<BackButtonHandler>();
            SettingsView view = screen.AddComponent<SettingsView>();
            // The run lets the view start and read the model before the switches are clicked.
            session.RunFor(0.2);
            Assert.True(settings.NotificationOn);

            view.soundSwitch.OnPointerClick();
            view.notificationSwitch.OnPointerClick();
            // The server records the opt-out asynchronously, so the test waits for the account
            // flag instead of checking it at once.
            Assert.True(session.RunUntil(() => { lock (session.Server.World.Sync) { return !account.PushNotifications; } }));

            Assert.False(settings.SoundOn);
            Assert.False(settings.NotificationOn);
            // The default of 1 makes an unwritten key fail, so 0 proves the sound choice was
            // saved.
            Assert.Equal(0, PlayerPrefs.GetInt("SoundSettingsKey", 1));
            // The key reads 1 here with notifications off, the same value the login test expects
            // after the push data is saved.
            Assert.Equal(1, PlayerPrefs.GetInt("PushNotificationSettingKey"));
            Dictionary<string, object> tags = null;
            // The tags are read on the next line, so the callback must run before GetTags returns.
            OneSignal.GetTags(t => tags = t);
            Assert.Equal("0", tags["Notification"]);
        }

        [Fact]
        public void AfterLoginThePushIdsAndAnEarlierOptOutReachTheServer()
        {
            // The session starts without logging in so that the older opt-out can be set before
            // the login sends it.
            session.Start();
            // The player switched notifications off in an earlier version.
            session.Get<SettingsModel>().NotificationOn = false;
            session.LoginAsGuest();
            Account account = session.ServerAccount();
            // Both the player id and the opt-out must arrive, so one condition waits for both.
            Assert.True(session.RunUntil(() => { lock (session.Server.World.Sync) { return account.PushPlayerId != null && !account.PushNotifications; } }));
            Assert.Equal(OneSignal.StandInPlayerId, account.PushPlayerId);
            Assert.Equal(OneSignal.StandInPushToken, account.DeviceToken);
            Assert.Equal(1, PlayerPrefs.GetInt(SavePushDataCommand.pushNotificationSettingKey));
        }

        [Fact]
        public void APausedPlayerIsToldOfTheNewRoundByALocalNotification()
        {
            session.LoginAsGuest();
            List<KeyValuePair<string, string>> shown = UnityNativePlugins.Notification.NotificationFacade.GetInstance().StandInShown;
            // Clearing the list means only notifications shown after this point are counted.
            shown.Clear();
            session.Get<LobbyPlayNowRequestSignal>().Dispatch(1);
            // With the player loop paused, the new round is announced by a local notification
            // instead of the table screen.
            StandInPlayerLoop.Pause(true);
            Assert.True(session.RunUntil(() => shown.Count > 0));
            Assert.Equal("Hurry Up! New round has begun...", shown[0].Value);
        }


        [Fact]
        public void AnOpenedPushNotificationsLinkPaysOnceWhenTheLobbyProcessesIt()
        {
            // Holding the game scene lets the campaign view be built when the lobby loads.
            GameScene.Hold();
            session.Start();
            List<KeyValuePair<int, long>> shown = new List<KeyValuePair<int, long>>();
            session.Get<ShowCampaignNotificationSignal>().AddListener((status, chips) => shown.Add(new KeyValuePair<int, long>(status, chips)));
            // The player opened a notification while the app was closed.
            OneSignal.StandInOpenNotification(new Dictionary<string, object> { { "data", "campaign-token" } }, false);
            session.LoginAsGuest();
            // The link opened before login pays once the login completes.
            Assert.True(session.RunUntil(() => shown.Count == 1));
            Assert.Equal(new KeyValuePair<int, long>((int)CampaignNotificationView.ResultType.SUCCESS, HttpBackend.EventLinkChips), shown[0]);
            Assert.True(session.RunUntil(() => GameScene.Find<CampaignNotificationView>() != null, 2));

            // What the lobby does the next time it loads.
            session.Get<ProcessDeepLinkDataSignal>().Dispatch();
            // A second run of the lobby's processing finds the same link again and reports it
            // without paying.
            Assert.True(session.RunUntil(() => shown.Count == 2));
            // SAME_LINK comes with 0 chips, so nothing is paid twice.
            Assert.Equal(new KeyValuePair<int, long>((int)CampaignNotificationView.ResultType.SAME_LINK, 0), shown[1]);
        }

        [Fact]
        public void TwoLinksThatDifferOnlyAfterAnAmpersandEachPay()
        {
            GameScene.Hold();
            session.Start();
            List<int> shown = new List<int>();
            session.Get<ShowCampaignNotificationSignal>().AddListener((status, chips) => shown.Add(status));
            OneSignal.StandInOpenNotification(new Dictionary<string, object> { { "data", "campaign=spring&source=push" } }, false);
            session.LoginAsGuest();
            Assert.True(session.RunUntil(() => shown.Count == 1));

            OneSignal.StandInOpenNotification(new Dictionary<string, object> { { "data", "campaign=spring&source=mail" } }, true);
            session.Get<ProcessDeepLinkDataSignal>().Dispatch();
            Assert.True(session.RunUntil(() => shown.Count == 2));
            int success = (int)CampaignNotificationView.ResultType.SUCCESS;
            // Both links pay, so the text after the ampersand counts when links are compared.
            Assert.Equal(new[] { success, success }, shown);
        }
    }
}
