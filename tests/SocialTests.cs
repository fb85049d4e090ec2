using GinRummy.GameServer;
using net.fendenor.ginrummy;
using net.fendenor.ginrummy.leaderboard;
using net.fendenor.ginrummy.signals;
using UnityEngine;
using Xunit;

namespace GinRummy.Tests
{
    /// <summary>Balance and level updates, leaderboard.</summary>
    public class SocialTests : GameTest
    {
        [Fact]
        public void ALevelUpPushUpdatesTheUserAndAnnouncesTheNewLevel()
        {
            session.LoginAsGuest();
            UserModel users = session.Get<UserModel>();
            Assert.False(users.features.private_table.active);
            int reached = 0;
            session.Get<LevelUpSignal>().AddListener(level => reached = level);

            // What the server sends at the end of a game that crossed into level 5.
            World world = session.Server.World;
            lock (world.Sync)
            {
                Account me = session.ServerAccount();
                while (me.Level < 5)
                {
                    me.AddExperience((int)me.ExpForNextLevel());
                }
                me.Chips += 1234;
                world.SendUserInfo(me, "LEVEL_CHANGE");
            }
            Assert.True(session.RunUntil(() => reached == 5, 5));
            Assert.Equal(5, users.user.level);
            Assert.Equal(session.ServerAccount().Chips, users.user.chips);
            Assert.Equal(4, users.completedLevel);
        }

        [Fact]
        public void TheLeaderboardIsFetchedOnceAHundredSecondsAndAfreshAfterALogin()
        {
            session.LoginAsGuest();
            ILeaderboardService leaderboard = session.Get<ILeaderboardService>();
            LeaderboardResponse shown = null;
            // The lobby's leaderboard button asks through the service (its panel's tabs are scene
            // content that is not written here).
            leaderboard.FetchLeaderboard(r => shown = r);
            Assert.True(session.RunUntil(() => shown != null, 5));
            Assert.Contains(shown.top25.user_list, u => u.uid == session.ServerAccount().Uid);

            // A richer player joins; within the cache window the same answer comes back.
            using (OtherPlayer rich = new OtherPlayer(session, "Rich"))
            {
                lock (session.Server.World.Sync)
                {
                    rich.Account.Chips = 100000000;
                }
                LeaderboardResponse again = null;
                leaderboard.FetchLeaderboard(r => again = r);
                Assert.Same(shown, again);

                // Past 100 s of game time the board is asked for again.
                Time.timeScale = 300;
                session.RunFor(0.5);
                Time.timeScale = 1;
                LeaderboardResponse fresh = null;
                leaderboard.FetchLeaderboard(r => fresh = r);
                Assert.True(session.RunUntil(() => fresh != null, 5));
                Assert.Equal(rich.Uid, fresh.top25.user_list[0].uid);
                Assert.True(leaderboard.GetRemainingSecondsForDailyLeaderboard() > 0);

                // A new login clears the window: the next fetch goes to the server at once.
                lock (session.Server.World.Sync)
                {
                    rich.Account.Chips = 1;
                }
                session.Get<LoginSuccessSignal>().Dispatch(LoginType.GUEST, new LoginResponse());
                LeaderboardResponse afterLogin = null;
                leaderboard.FetchLeaderboard(r => afterLogin = r);
                Assert.True(session.RunUntil(() => afterLogin != null, 5));
                Assert.NotEqual(rich.Uid, afterLogin.top25.user_list[0].uid);
            }
        }
    }
}
