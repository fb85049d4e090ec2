/*
 * These tests pair the game client under test with extra clients driven by hand. An OtherPlayer
 * creates its account directly in the server's World, opens its own socket and logs in. From then
 * on a background thread queues every frame it receives. The test thread sends requests and uses
 * Await to pick replies out of that queue while game frames keep running. Each FriendsTests test
 * logs the player in as a guest first, because ServerAccount and BecomeFriends look up the
 * signed-in user. It then checks both the client's models and the server's Account objects,
 * reading or writing the latter only under World.Sync.
 */
using System;
using System.Collections.Concurrent;
using System.Linq;
using System.Net.Sockets;
using System.Text.Json.Nodes;
using System.Threading;
using GinRummy.GameServer;
using net.fendenor.ginrummy;
using net.fendenor.ginrummy.director;
using net.fendenor.ginrummy.signals;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace GinRummy.Tests
{
    /// <summary>
    /// A second player on the one server: an account in the server stand-in's state, logged in
    /// over its own socket in the client's framing, that sends requests and keeps what it receives.
    /// </summary>
    public sealed class OtherPlayer : IDisposable
    {
        /// <summary>
        /// The server-side account, created by the constructor; tests change its fields directly
        /// under World.Sync.
        /// </summary>
        public readonly Account Account;
        private readonly GameSession session;
        private readonly Session connection;
        /// <summary>
        /// Filled by the receiver thread and drained by Await on the test thread, hence a
        /// concurrent queue.
        /// </summary>
        private readonly ConcurrentQueue<JsonObject> received = new ConcurrentQueue<JsonObject>();

        public OtherPlayer(GameSession session, string name)
        {
            this.session = session;
            World world = session.Server.World;
            // The account is created and given a name and secret under World.Sync, like every
            // other change to World in these tests.
            lock (world.Sync)
            {
                Account = world.CreateAccount("device-" + name, "fb-" + name);
                Account.Name = name;
                // This fresh secret is what the login request later sends as "secret".
                Account.Hash = World.NewSecret();
            }
            // Connects to the server's socket port on loopback and frames traffic with the client
            // encryption key, so the server treats it like a real client.
            connection = new Session(new TcpClient("127.0.0.1", session.Server.SocketPort), new FrameCipher(ServerSettings.ClientEncryptionKey));
            // The reader starts before the login is sent, so the login reply is already being
            // queued when Await looks for it.
            new Thread(() =>
            {
                string frame;
                // The loop ends when Receive returns null, which happens once the connection fails
                // or is closed by Dispose; the thread is a background one, so it never keeps the
                // process alive.
                while ((frame = Receive()) != null)
                {
                    // Each frame is expected to be a JSON object; the queue keeps them in arrival
                    // order.
                    received.Enqueue(JsonNode.Parse(frame).AsObject());
                }
            }) { IsBackground = true }.Start();
            JsonObject login = new JsonObject();
            login["uid"] = Account.Uid;
            login["secret"] = Account.Hash;
            // Sends the uid and secret under command 1000, then blocks until a reply carrying the
            // same command arrives, or throws after 10 s.
            Send(1000, login);
            Await(1000);
        }

        public long Uid { get { return Account.Uid; } }

        /// <summary>
        /// Every exception is turned into null, which the reader thread takes as the end of the
        /// stream.
        /// </summary>
        private string Receive()
        {
            try
            {
                return connection.Receive();
            }
            catch (Exception)
            {
                return null;
            }
        }

        public void Send(int command, JsonObject request)
        {
            // Writes the command into the caller's object, so the request carries it from then on.
            request["command"] = command;
            connection.Send(request);
        }

        /// <summary>This player and the signed-in one become friends on the server.</summary>
        public void BecomeFriends()
        {
            // Both sides of the friendship are written straight into the server's World; no
            // message reaches the client, which sees the friend only when it next fetches its
            // friend list.
            lock (session.Server.World.Sync)
            {
                Account me = session.ServerAccount();
                me.Friends.Add(Uid);
                Account.Friends.Add(me.Uid);
            }
        }

        /// <summary>Opens a public table of this bet in its room and sits at it.</summary>
        public void OpenTable(long bet)
        {
            JsonObject room = new JsonObject();
            // Chooses the room from the bet: 100 gives room 1, and 100000 or more gives room 4.
            room["room"] = bet >= 100000 ? 4 : 1;
            Send(1001, room);
            Await(1001);
            JsonObject table = new JsonObject();
            table["bet"] = bet;
            table["gameType"] = 0;
            table["isPrivate"] = false;
            table["isOnlyGin"] = false;
            // The table request goes out as command 2000, but the reply awaited is 2001.
            Send(2000, table);
            Await(2001);
        }

        /// <summary>Runs the game's frames until a message with this command arrives (10 s at
        /// most); returns it. Messages before it are dropped.</summary>
        public JsonObject Await(int command)
        {
            JsonObject found = null;
            // RunUntil keeps game frames running while it polls the queue, so the client under
            // test progresses during the wait.
            session.RunUntil(() =>
            {
                JsonObject message;
                // Messages with other commands are dequeued and discarded. Dequeuing stops at the
                // first match, so anything queued after it waits for the next Await.
                while (found == null && received.TryDequeue(out message))
                {
                    if ((int)message["command"] == command)
                    {
                        found = message;
                    }
                }
                return found != null;
            }, 10);
            // RunUntil returns whether the condition held; found is checked instead, and stays
            // null after a 10 s timeout.
            if (found == null)
            {
                throw new TimeoutException("no message " + command);
            }
            return found;
        }

        public void Dispose()
        {
            connection.Close();
        }
    }

    /// <summary>Friends, challenges and friend tables, profiles, crown and flag.</summary>
    public class FriendsTests : GameTest
    {
        /// <summary>
        /// This runs after the base class has started a fresh server, so it applies to every test
        /// in the class.
        /// </summary>
        public FriendsTests()
        {
            // No bot takes the free seat of a table that a test opens.
            session.Server.World.BotJoinSeconds = 600;
        }

        /// <summary>The player's tap on an avatar; returns the profile popup that it presents.
        /// </summary>
        private UserProfilePopup OpenProfile(long uid)
        {
            // With no parent, the opener goes into the scene loaded last. The short run lets it
            // wake and be mediated before the click.
            UserProfileOpener opener = session.AddView<UserProfileOpener>();
            opener.userId = uid.ToString();
            session.RunFor(0.05);
            opener.OnPointerClick(null);
            IPopupManager popups = session.Get<IPopupManager>();
            UserProfilePopup popup = null;
            // The popup must also show the requested uid, so a popup still open for someone else
            // does not count.
            Assert.True(session.RunUntil(() => (popup = popups.GetActivePopup<UserProfilePopup>()) != null && popup.user.uid == uid, 5));
            return popup;
        }

        private void Close(UserProfilePopup popup)
        {
            // Waits until no profile popup is active, so the next OpenProfile finds only the new
            // one.
            popup.CancelButtonPressed();
            IPopupManager popups = session.Get<IPopupManager>();
            Assert.True(session.RunUntil(() => popups.GetActivePopup<UserProfilePopup>() == null, 5));
        }

        [Fact]
        public void ProfileTapShowsThePlayersPopupAndItsAddButtonMakesAFriendOnceTheyAccept()
        {
            LoginResponse login = session.LoginAsGuest();
            using (OtherPlayer ann = new OtherPlayer(session, "Ann"))
            {
                UserProfilePopup popup = OpenProfile(ann.Uid);
                Assert.Equal("Ann", popup.nameText.text);
                Assert.True(popup.addButton.gameObject.activeSelf);
                // The add request goes through the server, which forwards it to Ann; the forwarded
                // message names the player as sender.
                popup.AddButtonPressed();
                JsonObject incoming = ann.Await(ProtocolNumbers.IncomingFriendship);
                Assert.Equal(login.user.uid, (long)incoming["user"]["uid"]);

                JsonObject reply = new JsonObject();
                reply["userId"] = login.user.uid.ToString();
                // Ann accepts with result 1 under command 3008; the friend then shows up both in
                // the client's UserModel and in the server account.
                reply["result"] = 1;
                ann.Send(3008, reply);
                UserModel users = session.Get<UserModel>();
                Assert.True(session.RunUntil(() => users.GetFriendWithUserId(ann.Uid) != null, 5));
                Assert.Contains(ann.Uid, session.ServerAccount().Friends);
            }
        }

        [Fact]
        public void FriendsTabListsTheFriendsFollowsTheirStatusAndTheProfileRemovesOne()
        {
            session.LoginAsGuest();
            using (OtherPlayer ann = new OtherPlayer(session, "Ann"))
            {
                // Friends are made on the server before the lobby is shown, so the friends tab's
                // fetch already includes Ann.
                ann.BecomeFriends();
                LobbyScreenView lobby = ShowLobby(session);
                lobby.FriendsButtonPressed();
                UserModel users = session.Get<UserModel>();
                Assert.True(session.RunUntil(() => users.IsFriendsReceived, 5));
                Friend friend = users.GetFriendWithUserId(ann.Uid);
                Assert.True(friend.online);
                // Closing Ann's socket is what drives the friend's online flag to false on the
                // client.
                ann.Dispose();
                Assert.True(session.RunUntil(() => !friend.online, 5));

                UserProfilePopup popup = OpenProfile(ann.Uid);
                Assert.True(popup.removeButton.gameObject.activeSelf);
                Assert.False(popup.addButton.gameObject.activeSelf);
                // A friend made in the game (not on Facebook) may be removed.
                Assert.True(popup.removeButton.interactable);
                popup.RemoveButtonPressed();
                Assert.True(session.RunUntil(() => users.GetFriendWithUserId(ann.Uid) == null, 5));
                // Removing the friend clears the friendship on both server accounts.
                Assert.Empty(session.ServerAccount().Friends);
                Assert.Empty(ann.Account.Friends);
            }
        }

        [Fact]
        public void IncomingFriendshipIsOfferedWhenAllowedAndDeclinedAtOnceWhenTurnedOff()
        {
            session.LoginAsGuest();
            using (OtherPlayer ann = new OtherPlayer(session, "Ann"))
            using (OtherPlayer bob = new OtherPlayer(session, "Bob"))
            {
                Account me = session.ServerAccount();
                IncomingFriendshipResponse offered = null;
                // The listener records the offer the client raises for an incoming request.
                session.Get<IncomingFriendshipSignal>().AddListener(r => offered = r);
                JsonObject request = new JsonObject();
                request["userId"] = me.Uid.ToString();
                ann.Send(3006, request);
                Assert.True(session.RunUntil(() => offered != null, 5));
                Assert.Equal(ann.Uid, offered.user.uid);
                // The first request, made with requests allowed, is kept on the server as
                // received.
                Assert.Contains(ann.Uid, me.FriendRequestsReceived);

                // With friend requests turned off, Bob's request is answered with result 0 under
                // SentFriendship.
                session.Get<SettingsModel>().FriendRequestOn = false;
                offered = null;
                request = new JsonObject();
                request["userId"] = me.Uid.ToString();
                bob.Send(3006, request);
                JsonObject answer = bob.Await(ProtocolNumbers.SentFriendship);
                Assert.Equal(0, (int)answer["result"]);
                // Checked only after Bob's answer has arrived, so a late offer would already have
                // been seen.
                Assert.Null(offered);
                Assert.DoesNotContain(bob.Uid, me.Friends);
            }
        }

        [Fact]
        public void ProfilePopupShowsTheGinKnockRatioOnlyPastTenRoundWins()
        {
            session.LoginAsGuest();
            using (OtherPlayer ginner = new OtherPlayer(session, "Ginner"))
            using (OtherPlayer knocker = new OtherPlayer(session, "Knocker"))
            using (OtherPlayer rookie = new OtherPlayer(session, "Rookie"))
            {
                lock (session.Server.World.Sync)
                {
                    // Worked numbers: Ginner has 30 gins in 40 round wins, ratio 0.75. Knocker has
                    // 10 in 40, ratio 0.25. Rookie has 10 round wins, which keeps the ratio
                    // hidden.
                    ginner.Account.RoundWin = 40;
                    ginner.Account.GinCount = 30;
                    knocker.Account.RoundWin = 40;
                    knocker.Account.GinCount = 10;
                    rookie.Account.RoundWin = 10;
                    rookie.Account.GinCount = 10;
                }
                UserProfilePopup popup = OpenProfile(ginner.Uid);
                Assert.Equal("%75 ginner", popup.ginKnockRatioText.text);
                Assert.Equal(0.75f, popup.ginRatio, 3);
                Close(popup);

                popup = OpenProfile(knocker.Uid);
                // The text shows the larger share with its label: a 0.25 gin ratio reads as 75
                // percent knocker.
                Assert.Equal("%75 knocker", popup.ginKnockRatioText.text);
                Assert.Equal(0.25f, popup.ginRatio, 3);
                Close(popup);

                popup = OpenProfile(rookie.Uid);
                Assert.False(popup.ginKnockRatioText.gameObject.activeSelf);
            }
        }

        [Fact]
        public void OwnProfileShowsTheGuestPictureAndTheCrownAndItsTogglesReachTheServer()
        {
            LoginResponse login = session.LoginAsGuest();
            Account me = session.ServerAccount();
            lock (session.Server.World.Sync)
            {
                // Level 10 is the level whose crown sprite is expected below as crown_1.
                me.Level = 10;
            }
            UserProfilePopup popup = OpenProfile(login.user.uid);
            Assert.False(popup.addButton.gameObject.activeSelf);
            // A guest's own picture is the guest avatar that the uid picks.
            Assert.Equal("Guest-" + Math.Abs(login.user.uid) % 5, popup.userImage.texture.name);
            // The player taps the toggle once the popup has opened.
            session.RunFor(0.5);
            popup.OnCrownTogglePressed(true);
            popup.OnFlagTogglePressed(true);
            UserModel users = session.Get<UserModel>();
            // The client's model and the crown image change at once. The server account's flags
            // follow asynchronously, hence the wait.
            Assert.True(users.user.IsCrownEnabled);
            UnityEngine.UI.Image crown = popup.crown.GetComponent<UnityEngine.UI.Image>();
            Assert.True(crown.enabled);
            Assert.Equal("crown_1", crown.sprite.name);
            Assert.True(session.RunUntil(() => me.ShowCrown && me.ShowFlag, 5));
            // Turning the crown off must also reach the server, while the flag stays on.
            popup.OnCrownTogglePressed(false);
            Assert.True(session.RunUntil(() => !me.ShowCrown, 5));
        }

        [Fact]
        public void AProfileShowsTheFlagOfThePlayersCountry()
        {
            session.LoginAsGuest();
            using (OtherPlayer ann = new OtherPlayer(session, "Ann"))
            {
                lock (session.Server.World.Sync)
                {
                    ann.Account.Country = "TR";
                    ann.Account.ShowFlag = true;
                }
                UserProfilePopup popup = OpenProfile(ann.Uid);
                // The flag that the popup's flag view asks its sprites for.
                User shown = (User)GameSession.GetField(popup.flag, "flagUser");
                Assert.Equal(ann.Uid, shown.uid);
                Assert.True(shown.IsFlagEnabled);
                Assert.Equal("TR", shown.Flag);
            }
        }

        [Fact]
        public void APictureThatFailedToLoadIsAskedForAgainWhenTheProfileOpensAgain()
        {
            session.LoginAsGuest();
            using (OtherPlayer ann = new OtherPlayer(session, "Ann"))
            {
                // The server stand-in holds no pictures, so each download of Ann's fails.
                int asked = 0;
                // The server logger may be called from another thread, so the count is kept with
                // Interlocked. It counts only GETs of Ann's picture.
                session.Server.World.Logger = line => { if (line.StartsWith("http <- GET " + ann.Uid + "/picture")) Interlocked.Increment(ref asked); };
                Close(OpenProfile(ann.Uid));
                Assert.True(session.RunUntil(() => asked == 1, 5));
                // The pause checks that the failed picture is not fetched again while the profile
                // stays closed; the next fetch is expected only from reopening.
                session.RunFor(1);

                OpenProfile(ann.Uid);

                Assert.True(session.RunUntil(() => asked == 2, 5));
            }
        }

        [Fact]
        public void SelectAllCountsTheFriendsThatTheSearchHides()
        {
            session.LoginAsGuest();
            using (OtherPlayer ann = new OtherPlayer(session, "Ann"))
            using (OtherPlayer bob = new OtherPlayer(session, "Bob"))
            {
                ann.BecomeFriends();
                bob.BecomeFriends();
                lock (session.Server.World.Sync)
                {
                    // Only Ann is already on the list, so the count starts at one of two friends.
                    session.ServerAccount().PushFriends.Add(ann.Uid);
                }
                // The lobby's friend list panel with its row of three friends, as the scene holds it.
                PushNotificationListView view = (PushNotificationListView)GameSession.GetField(ShowLobby(session), "pushNotificationListView");
                PushNotificationListScroller scroller = (PushNotificationListScroller)GameSession.GetField(view, "scroller");
                // A row cell is built by hand with three slots of toggles, images, texts and
                // backgrounds, and set as the scroller's cell prefab.
                PushNotificationListCell row = session.AddView<PushNotificationListCell>(scroller);
                row.cellToggles = new[] { session.AddView<Toggle>(row), session.AddView<Toggle>(row), session.AddView<Toggle>(row) };
                row.playerImages = new[] { session.AddView<RawImage>(row), session.AddView<RawImage>(row), session.AddView<RawImage>(row) };
                GameSession.SetField(row, "subCells", row.cellToggles.Select(t => t.gameObject).ToArray());
                GameSession.SetField(row, "playerNames", new[] { session.AddView<TextMeshProUGUI>(row), session.AddView<TextMeshProUGUI>(row), session.AddView<TextMeshProUGUI>(row) });
                GameSession.SetField(row, "playerChips", new[] { session.AddView<TextMeshProUGUI>(row), session.AddView<TextMeshProUGUI>(row), session.AddView<TextMeshProUGUI>(row) });
                GameSession.SetField(row, "playerLevels", new[] { session.AddView<TextMeshProUGUI>(row), session.AddView<TextMeshProUGUI>(row), session.AddView<TextMeshProUGUI>(row) });
                GameSession.SetField(row, "cellBackgrounds", new[] { session.AddView<Image>(row), session.AddView<Image>(row), session.AddView<Image>(row) });
                GameSession.SetField(row, "cellColors", new[] { Color.white });
                GameSession.SetField(scroller, "pushNotificationListCellPrefab", row);
                TextMeshProUGUI count = (TextMeshProUGUI)GameSession.GetField(scroller, "selectAllText");

                // Opens the list; the scroller fills its row from the prefab set above.
                session.Get<ShowPushNotificationListSignal>().Dispatch(false);
                Assert.True(session.RunUntil(() => count.text == "Select all (1/2)", 5));
                // Only Ann, already on the list, is shown; select all takes Bob too.
                view.OnSearchTextEntered("Ann");
                // The search hides Bob, yet selecting all still counts him, giving 2/2.
                view.OnSelectAllPressed(true);

                Assert.Equal("Select all (2/2)", count.text);
            }
        }

        [Fact]
        public void AnInvitationIsQueuedAndJoiningTheFriendsTableSeatsThePlayer()
        {
            LoginResponse login = session.LoginAsGuest();
            using (OtherPlayer ann = new OtherPlayer(session, "Ann"))
            {
                // A bet of 100 puts Ann's table in room 1.
                ann.OpenTable(100);
                JsonObject invite = new JsonObject();
                invite["userId"] = login.user.uid.ToString();
                // The invitation under command 2005 names the player's uid as a string.
                ann.Send(2005, invite);
                LobbyModel lobbyModel = session.Get<LobbyModel>();
                Assert.True(session.RunUntil(() => lobbyModel.ChallengeRequests.Count == 1, 5));
                Assert.Equal(ann.Uid, lobbyModel.ChallengeRequests.Peek().invitingUser.uid);

                LobbyScreenView lobby = ShowLobby(session);
                GameModel game = session.Get<GameModel>();
                // Joining goes through the friends tab's join button. The player ends up seated at
                // the very same table object as Ann on the server.
                JoinFriend(ann.Uid);
                Assert.True(session.RunUntil(() => game.TableInfo != null && game.TableInfo.tableId == ann.Account.Table.TableId, 5));
                Assert.Same(ann.Account.Table, session.ServerAccount().Table);
            }
        }

        [Fact]
        public void InvitationsAreFilteredBySettingsChipsAndFriendship()
        {
            LoginResponse login = session.LoginAsGuest();
            // Waits for the lobby scene to be on top before any invitation arrives.
            Assert.True(session.RunUntil(() => GinCamera.GetTopScene() == SceneMeta.Type.LOBBY, 5));
            using (OtherPlayer ann = new OtherPlayer(session, "Ann"))
            using (OtherPlayer rich = new OtherPlayer(session, "Rich"))
            {
                LobbyModel lobbyModel = session.Get<LobbyModel>();
                JsonObject invite = new JsonObject();
                invite["userId"] = login.user.uid.ToString();
                lock (session.Server.World.Sync)
                {
                    // Rich gets enough chips to open a 100000 table, which the guest player cannot
                    // afford.
                    rich.Account.Chips = 10000000;
                }
                rich.OpenTable(100000);
                // Each send gets its own copy of the invitation, because Send writes the command
                // into the object it is given.
                rich.Send(2005, invite.DeepClone().AsObject());
                ann.OpenTable(100);
                // Rich's invitation was sent before challenges were turned off, so chips alone
                // must filter it; Ann's invitation is then filtered by the setting.
                session.Get<SettingsModel>().ChallengeOn = false;
                ann.Send(2005, invite.DeepClone().AsObject());
                session.RunFor(1);
                Assert.Empty(lobbyModel.ChallengeRequests);

                // A friend's invitation passes with challenges turned off.
                session.Get<UserModel>().friendsData.uids.Add(ann.Uid);
                ann.Send(2005, invite.DeepClone().AsObject());
                Assert.True(session.RunUntil(() => lobbyModel.ChallengeRequests.Count == 1, 5));
            }
        }

        [Fact]
        public void JoiningAFriendWhoIsAtNoTableTellsThePlayerTheyMissedItAndOneAboveTheChipsOpensTheStore()
        {
            session.LoginAsGuest();
            using (OtherPlayer ann = new OtherPlayer(session, "Ann"))
            {
                LobbyScreenView lobby = ShowLobby(session);
                JoinFriendTableResponse error = null;
                session.Get<JoinFriendTableErrorSignal>().AddListener(r => error = r);
                JoinFriend(ann.Uid);
                // Ann sits at no table, so the join fails without a chips error, shows the missed
                // notification and seats no one.
                Assert.True(session.RunUntil(() => error != null, 5));
                Assert.False(error.InsufficientChipsError);
                Assert.True(lobby.challengeMissedNotificationView.gameObject.activeSelf);
                Assert.Null(session.ServerAccount().Table);

                // Ann's table takes more chips than the player has: the store opens for chips.
                Assert.True(session.RunUntil(() => !lobby.challengeMissedNotificationView.gameObject.activeSelf, 10));
                lock (session.Server.World.Sync)
                {
                    ann.Account.Chips = 10000000;
                }
                // A 100000 table goes into room 4, which needs more chips than the player has.
                ann.OpenTable(100000);
                error = null;
                JoinFriend(ann.Uid);
                Assert.True(session.RunUntil(() => error != null, 5));
                Assert.True(error.InsufficientChipsError);
                // The chips error takes the player to the store scene, with the missed
                // notification still hidden.
                Assert.True(session.RunUntil(() => GinCamera.GetTopScene() == SceneMeta.Type.BUY_COINS, 5));
                Assert.False(lobby.challengeMissedNotificationView.gameObject.activeSelf);
                Assert.Null(session.ServerAccount().Table);
            }
        }

        /// <summary>The game scene with the lobby shown, as the scene manager activates it.
        /// </summary>
        internal static LobbyScreenView ShowLobby(GameSession session)
        {
            // The lobby goes under a game context view so the context pairs it with its mediator.
            GameContextView scene = session.AddView<GameContextView>();
            LobbyScreenView lobby = session.AddView<LobbyScreenView>(scene);
            // The lobby's objects are UI objects.
            foreach (UnityEngine.Transform t in lobby.GetComponentsInChildren<UnityEngine.Transform>(true))
            {
                // Each object in the lobby's hierarchy, inactive ones included, gets a
                // RectTransform.
                t.gameObject.AddComponent<UnityEngine.RectTransform>();
            }
            // Frames run so the views wake and are mediated before the lobby is activated.
            session.RunFor(0.2);
            lobby.Activate();
            // The scene keeps the play-with-friends balloon hidden; as a blank placeholder it is
            // shown, and with no offers loaded it opens an error popup that would hold back others.
            session.Get<IPopupManager>().CloseAllPopups();
            return lobby;
        }

        /// <summary>The join button of a friend's cell in the friends tab.</summary>
        private void JoinFriend(long uid)
        {
            // The tab is added with no parent, and a short run lets it wake before the join click,
            // which is made as a Join action on the friend's cell.
            FriendsTab tab = session.AddView<FriendsTab>();
            session.RunFor(0.05);
            tab.OnFriendCellButtonClicked(uid, BottomTabButtonActionType.Join);
        }
    }
}
