/*
 * Drives the feedback form and the cheat panel after a guest login and checks what reaches the
 * server. Sending feedback should leave two entries in World.Feedback: the player's report and an
 * automatic log upload sharing its group_id and uid. A production build leaves the cheat panel's
 * server switch without effect, while a cheat request sent as a signal still makes the server fill
 * the chest slots.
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
    /// Feedback and the server's log request and the cheat panel, after a guest
    /// login.
    /// </summary>
    public class SupportTests : GameTest
    {
        [Fact]
        public void FeedbackIsPostedAndTheServersLogRequestUploadsTheLogsUnderTheSameGroup()
        {
            session.LoginAsGuest();
            FeedbackView view = session.AddView<FeedbackView>();
            session.RunFor(0.1);
            // The help screen hands its screenshot to the form.
            Texture2D screenshot = new Texture2D(4, 4);
            // The screenshot is passed by ref, as the help screen passes it.
            view.SetScreenshot(ref screenshot);
            view.messageInputField.text = "my cards froze";
            // The send button becomes usable only once the message has text.
            Assert.True(view.sendButton.interactable);
            view.SendButtonPressed();

            World world = session.Server.World;
            // The count is 2 because the server's log request adds its own entry after the
            // player's feedback.
            Assert.True(session.RunUntil(() => { lock (world.Sync) { return world.Feedback.Count == 2; } }));
            Dictionary<string, string> player = world.Feedback[0];
            Dictionary<string, string> logs = world.Feedback[1];
            Assert.Equal("my cards froze", player["message"]);
            Assert.Equal("0", player["auto_report"]);
            Assert.Contains("--- IAP LOGS ---", player["log"]);
            Assert.True(player.ContainsKey("screenshot"));
            // auto_report is 1 on the log upload and 0 on the player's report, which tells the two
            // entries apart.
            Assert.Equal("1", logs["auto_report"]);
            Assert.Equal(player["group_id"], logs["group_id"]);
            Assert.Equal(player["uid"], logs["uid"]);
            Assert.NotEmpty(logs["log"]);
        }

        [Fact]
        public void TheCheatPanelStaysShutInThisProductionBuildWhileTheCheatRequestReachesTheServer()
        {
            session.LoginAsGuest();
            Account account = session.ServerAccount();
            CheatPanel panel = session.AddView<CheatPanel>();
            panel.RefreshChestsPressed();
            panel.SwitchServerType();
            // The server type is still PRODUCTION and no ServerTypeKey is saved, so the switch had
            // no effect.
            Assert.Equal(AppModel.ServerType.PRODUCTION, session.Get<AppModel>().Server);
            Assert.False(PlayerPrefs.HasKey("ServerTypeKey"));

            // What the panel of a test build sends: the server fills the empty chest slots.
            session.Get<CheatRequestSignal>().Dispatch(new CheatRequest { addChests = true });
            ChestModel chests = session.Get<ChestModel>();
            // The client's ChestModel gets three chest slots from the server's answer.
            Assert.True(session.RunUntil(() => chests.UserChests != null && chests.UserChests.Length == 3));
            lock (session.Server.World.Sync)
            {
                Assert.All(account.Chests, chest => Assert.False(chest.Active));
            }
        }
    }
}
