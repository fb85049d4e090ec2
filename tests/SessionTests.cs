/*
 * Tests drive a booted client session through its login paths and check both sides of the result:
 * the client's models, scene and popups, and the server world's accounts plus the log lines it
 * writes. The constructor sends the server's log into a queue, and Received counts lines that
 * contain a fragment; tests use this to show that a command such as "command":6302 or
 * "command":1000 was or was not sent. Intro starts the session only once, subscribes to login
 * failures and adds the intro screen, so it must run before any press that expects loginError to
 * be filled. Tests wait with RunUntil on a condition and a timeout rather than on fixed steps.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using Facebook.Unity;
using GinRummy.GameServer;
using net.fendenor.gaminglib.network;
using net.fendenor.ginrummy;
using net.fendenor.ginrummy.director;
using net.fendenor.ginrummy.signals;
using net.fendenor.ginrummy.util;
using UnityEngine;
using Wellezo.GinRummyPlus.Gifts;
using Xunit;

namespace GinRummy.Tests
{
    /// <summary>
    /// Guest and Facebook login, the post-login start, guest account linking and recovery, the
    /// gates on login (force update, ban, terms, blocked country, GDPR), reconnect, logout and the
    /// keep-alive ping, each through the intro screen and the commands it starts, against the
    /// server stand-in.
    /// </summary>
    public class SessionTests : GameTest
    {
        /// <summary>
        /// The ConcurrentQueue lets the server's Logger enqueue while the test reads counts.
        /// Nothing ever dequeues, so Received counts every line since the test began.
        /// </summary>
        private readonly ConcurrentQueue<string> serverLog = new ConcurrentQueue<string>();
        /// <summary>
        /// Holds the last error from LoginFailedSignal, and each new failure overwrites it. Tests
        /// reset it to null before a second attempt so that RunUntil waits for the new failure and
        /// not the old one.
        /// </summary>
        private Error loginError;

        public SessionTests()
        {
            // Logger takes the queue's Enqueue method group, so each server log line is appended
            // as it is written.
            session.Server.World.Logger = serverLog.Enqueue;
        }

        private int Received(string fragment)
        {
            // Counts lines, not occurrences: a line that holds the fragment twice still adds one.
            // For example, two lines containing "command":1000 give 2.
            return serverLog.Count(line => line.Contains(fragment));
        }

        /// <summary>Boots (if not yet booted) and puts the intro screen into the intro scene, as
        /// the scene holds it; login failures are kept in loginError.</summary>
        private IntroScreenView Intro()
        {
            // A null Root means the session has not started yet. Tests such as the terms test call
            // Start themselves so they can subscribe first, and this check stops a second Start.
            if (session.Root == null)
            {
                session.Start();
            }
            // The listener keeps only the error and drops the failure type.
            session.Get<LoginFailedSignal>().AddListener((type, error) => loginError = error);
            return session.AddIntro();
        }

        [Fact]
        public void GuestLoginFillsTheModelsAndReachesTheLobby()
        {
            // The models are read straight after this call with no wait, so the login has finished
            // by the time it returns; only the lobby scene is awaited.
            LoginResponse login = session.LoginAsGuest();

            UserModel user = session.Get<UserModel>();
            Assert.Equal(LoginState.LOGGED_IN, session.Get<AppModel>().loginStatus);
            Assert.True(user.user.IsGuest);
            // UserId is a string, so the response uid is compared in its ToString form.
            Assert.Equal(login.user.uid.ToString(), user.UserId);
            Assert.Equal(4, session.Get<LobbyModel>().Rooms.Count);
            Assert.True(session.ServerAccount().Online);
            Assert.True(session.RunUntil(() => GinCamera.GetTopScene() == SceneMeta.Type.LOBBY, 5));
        }

        [Fact]
        public void PostLoginRunsEveryStepThroughToThePushData()
        {
            session.LoginAsGuest();
            UserModel user = session.Get<UserModel>();
            GiftManager gifts = session.Get<GiftManager>();

            // Waits for all three post-login results in one condition so the test does not depend
            // on the order they arrive in.
            Assert.True(session.RunUntil(() => session.ServerAccount().PushPlayerId != null && gifts.GetGifts() != null && user.unreadMessages > 0, 10));
            Assert.Equal(OneSignal.StandInPlayerId, session.ServerAccount().PushPlayerId);
            Assert.Equal(World.GiftNames.Length, gifts.GetGifts().Length);
            Assert.NotNull(session.Get<GameModel>().questEventResponse);
            Assert.True(session.Get<LobbyModel>().didReceiveDailyBonusResponse);
            Assert.Equal(600u, session.Get<AppModel>().dailyBonusData.data.total_bonus);
            // Checked as exactly 1, which is stricter than the "above 0" the wait required.
            Assert.Equal(1, user.unreadMessages);
        }

        [Fact]
        public void FacebookLoginSignsInTheSignInUserAndACancelledSignInFailsWithNothingSent()
        {
            IntroScreenView intro = Intro();
            intro.FacebookButtonPressed();
            Assert.True(session.RunUntil(() => loginError != null, 5));
            // With no Facebook user set, the first press fails with error 702. No mobile/login
            // line is logged, so the failure happens before the server is reached.
            Assert.Equal(702, loginError.errorCode);
            Assert.Equal(0, Received("mobile/login"));

            // Sets the user that the next Facebook sign-in returns, so the second press on the
            // same intro succeeds.
            FB.StandInSetUser("4711", "Ada", "Lovelace");
            LoginResponse login = null;
            session.Get<LoginSuccessSignal>().AddListener((type, response) => login = response);
            intro.FacebookButtonPressed();
            Assert.True(session.RunUntil(() => login != null));

            Assert.False(login.user.IsGuest);
            Account account = session.ServerAccount();
            // The server account carries the Facebook id set above.
            Assert.Equal("4711", account.FacebookId);
            Assert.True(account.Online);
            Assert.True(session.RunUntil(() => GinCamera.GetTopScene() == SceneMeta.Type.LOBBY, 5));
        }

        [Fact]
        public void AFreshGuestIsOfferedTheLinkAndWithNoPlatformAccountGoesOnUnlinked()
        {
            IntroScreenView intro = Intro();
            session.PressGuest(intro);
            Assert.True(session.RunUntil(() => UnityEngine.Object.FindObjectOfType<PlatformLoginConfirmPopup>() != null, 10));
            // For half a second with the link offer open, the client stays on the intro and sends
            // no 6302, so the post-login waits on the offer.
            session.RunFor(0.5);
            Assert.Equal(0, Received("\"command\":6302"));
            Assert.Equal(SceneMeta.Type.INTRO, GinCamera.GetTopScene());

            // What the popup's connect button dispatches on an Android device.
            session.Get<StartGuestAuthenticationSignal>().Dispatch();

            UserModel user = session.Get<UserModel>();
            Assert.True(session.RunUntil(() => GinCamera.GetTopScene() == SceneMeta.Type.LOBBY && user.unreadMessages > 0, 10));
            // After the dispatch, 6302 goes out exactly once. With no Google account set, no
            // lookup by Google id is requested and AccountId stays null.
            Assert.Equal(1, Received("\"command\":6302"));
            Assert.Equal(0, Received("mobile/get_device_information_by_google_id"));
            Assert.Null(session.Get<AndroidThirdPartyAccount>().AccountId);
        }

        [Fact]
        public void AGuestWhoseGoogleAccountHoldsAnotherDevicesPlayerChoosesItAndLogsInAsThatPlayer()
        {
            World world = session.Server.World;
            Account earlier;
            // The world is shared with the server's threads, so edits to it happen under its Sync
            // lock.
            lock (world.Sync)
            {
                // The first argument is the device the account belongs to; here it is a device
                // other than this one.
                earlier = world.CreateAccount("earlier-phone", null);
                earlier.Name = "Ann";
                // The player's earlier phone linked its guest to the Google account.
                world.GoogleDevices["g-4711"] = new List<string> { "earlier-phone" };
            }
            // Makes g-4711 the account that guest authentication reports for this device.
            UnityNativePlugins.GuestAuthentication.GuestAuthenticationFacade.StandInSetAccount("g-4711");
            IntroScreenView intro = Intro();
            // The selection popup's prefab: its row carries its background image.
            Resources.Load<GameObject>("AccountSelectionPopup").GetComponent<AccountSelectionPopup>().accountSelectionCellPrefab.gameObject.AddComponent<UnityEngine.UI.Image>();
            session.PressGuest(intro);
            PlatformLoginConfirmPopup offer = null;
            Assert.True(session.RunUntil(() => (offer = UnityEngine.Object.FindObjectOfType<PlatformLoginConfirmPopup>()) != null, 10));
            // Keeps the new guest's uid to check later that this guest went offline once the other
            // player was chosen.
            long guest = session.Get<UserModel>().user.uid;

            // What the offer's connect button does on an Android device.
            session.Get<StartGuestAuthenticationSignal>().Dispatch();
            offer.Dismiss();

            AccountSelectionPopup popup = null;
            Assert.True(session.RunUntil(() => (popup = session.Get<IPopupManager>().GetActivePopup<AccountSelectionPopup>()) != null, 10));
            AccountSelectionCell[] cells = null;
            // Expects two rows: the current guest first, then Ann from the earlier phone. Tapping
            // index 1 picks the earlier player.
            Assert.True(session.RunUntil(() => (cells = popup.scroller.GetComponentsInChildren<AccountSelectionCell>()).Length == 2, 5));
            Assert.Equal(new[] { "Guest", "Ann" }, cells.Select(c => c.nameText.text));
            cells[1].OnSelectButtonTapped();

            UserModel user = session.Get<UserModel>();
            // The wait covers the uid switch and the logged-in state together, because the user
            // can be briefly null or still the guest.
            Assert.True(session.RunUntil(() => user.user != null && user.user.uid == earlier.Uid && session.Get<AppModel>().loginStatus == LoginState.LOGGED_IN, 10));
            Assert.True(earlier.Online);
            Assert.False(world.Find(guest).Online);
            // Logging in as the earlier player moves this client onto the earlier device id and
            // leaves the Google mapping unchanged.
            Assert.Equal("earlier-phone", net.fendenor.gaminglib.build.DeviceIdManager.GetDeviceId);
            Assert.Equal(new[] { "earlier-phone" }, world.GoogleDevices["g-4711"]);
        }

        [Fact]
        public void ABannedPlayerIsShownTheServersVideoAtTheRefusedLogin()
        {
            World world = session.Server.World;
            // The server is set to offer a video to banned users, and MoPubAndroid is filled
            // before login so the refusal has one to show.
            world.BannedUserVideo = true;
            MoPubAndroid.StandInFill(true, true);
            lock (world.Sync)
            {
                // Puts ban code 91 on the account for this device's id, so this device's guest
                // login is refused.
                world.CreateAccount(Wellezo.Core.Platform.DeviceInfo.AndroidId, null).BanCode = 91;
            }
            IntroScreenView intro = Intro();
            string shown = null;
            session.Get<RewardedAdCompletedSignal>().AddListener(placement => shown = placement);
            session.PressGuest(intro);

            Assert.True(session.RunUntil(() => loginError != null, 10));
            Assert.Equal((int)Error.Type.USER_BAN, loginError.errorCode);
            // The rewarded ad completes with the placement "banned", and the Policy Violation info
            // popup is then active.
            Assert.True(session.RunUntil(() => shown != null, 5));
            Assert.Equal("banned", shown);
            Assert.Equal("Policy Violation", session.Get<IPopupManager>().GetActivePopup<InfoPopup>().headerText.text);
        }

        [Fact]
        public void TheDataRequestButtonOpensThePageWithThePlayersPinFromThePinService()
        {
            World world = session.Server.World;
            world.GdprEnabled = true;
            session.LoginAsGuest();
            Assert.True(session.RunUntil(() => GinCamera.GetTopScene() == SceneMeta.Type.LOBBY, 5));
            // The lobby's button, shown only while GDPR is enabled.
            DataRequestButton button = session.AddView<DataRequestButton>();
            GameSession.SetField(button, "autoShow", true);
            session.RunFor(0.1);
            Assert.True(button.gameObject.activeSelf);

            GdprWebViewHelper pages = session.Get<GdprWebViewHelper>();
            string[] pins = new string[2];
            // Presses the button twice. Each press must replace webViewPopup, which is compared by
            // reference with the value from before the press, and each page must carry a pin.
            for (int press = 0; press < 2; press++)
            {
                object before = GameSession.GetField(pages, "webViewPopup");
                IWebViewPopup page = null;
                button.OnPressed();
                Assert.True(session.RunUntil(() => (page = (IWebViewPopup)GameSession.GetField(pages, "webViewPopup")) != before, 10));
                Assert.StartsWith("dataRequest.html?", page.WebView.url);
                // The pin is the text after "pin=" in the URL part found by splitting on '&'.
                // Single throws if that part is missing or repeated.
                pins[press] = page.WebView.url.Split('&').Single(part => part.StartsWith("pin=", StringComparison.Ordinal)).Substring(4);
            }
            // The pin matches the server account's Pin and has six characters, and the second
            // press gets the same pin.
            Assert.Equal(session.ServerAccount().Pin, pins[0]);
            Assert.Equal(6, pins[0].Length);
            Assert.Equal(pins[0], pins[1]);
        }

        [Fact]
        public void ABlockedCountryAndASuspensionUnderGdprStopTheLoginWithTheirPopups()
        {
            World world = session.Server.World;
            // A blocked country refuses the login with COUNTRY_NOT_SUPPORT and a SORRY popup. The
            // popup is dismissed before the retry.
            world.CountryBlocked = true;
            IntroScreenView intro = Intro();
            session.PressGuest(intro);

            Assert.True(session.RunUntil(() => loginError != null, 10));
            Assert.Equal((int)Error.Type.COUNTRY_NOT_SUPPORT, loginError.errorCode);
            InfoPopup sorry = session.Get<IPopupManager>().GetActivePopup<InfoPopup>();
            Assert.Equal("SORRY", sorry.headerText.text);
            sorry.DefaultButtonPressed();

            // Served again, the player's account is suspended under GDPR: the retry (the guest
            // panel is open now) is refused and its page is asked for.
            world.CountryBlocked = false;
            world.GdprStatus = 2;
            // Reset so the wait below sees only the second refusal.
            loginError = null;
            intro.GuestButtonPressed();
            Assert.True(session.RunUntil(() => loginError != null, 10));
            Assert.Equal((int)Error.Type.BLOCKED_DUE_TO_GDPR, loginError.errorCode);
            IWebViewPopup page = (IWebViewPopup)GameSession.GetField(session.Get<GdprWebViewHelper>(), "webViewPopup");
            // zid is the absolute value of this device account's uid, so the expected text is
            // non-negative whatever the uid's sign.
            Assert.StartsWith("suspended.html?client=unity&zid=" + Math.Abs(world.FindByDevice(Wellezo.Core.Platform.DeviceInfo.AndroidId).Uid) + "&", page.WebView.url);
            Assert.Equal(LoginState.NOT_LOGGED_IN, session.Get<AppModel>().loginStatus);
            // The log has no socket line, so both refusals happen before the socket is used.
            Assert.Equal(0, Received("socket <-"));
        }

        [Fact]
        public void AnOutdatedBuildIsToldToUpdateBeforeTheSocketIsReached()
        {
            // With int.MaxValue as the minimum build, any build number counts as too old.
            session.Server.World.MinimumBuildNumber = int.MaxValue;
            session.PressGuest(Intro());

            Assert.True(session.RunUntil(() => loginError != null, 10));
            Assert.Equal((int)Error.Type.FORCE_UPDATE, loginError.errorCode);
            Assert.Equal(LoginState.NOT_LOGGED_IN, session.Get<AppModel>().loginStatus);
            Assert.Equal(0, Received("socket <-"));
        }

        [Fact]
        public void MandatoryTermsHoldThePostLoginUntilAccepted()
        {
            // Terms version 2 on the server puts the user agreement popup in the login path.
            session.Server.World.TermsVersion = 2;
            LoginResponse login = null;
            // The session is started here, not in Intro, so the success listener is in place
            // before the login can succeed.
            session.Start();
            session.Get<LoginSuccessSignal>().AddListener((type, response) => login = response);
            ((GooglePlayAccountHelper)session.Get<AndroidThirdPartyAccount>()).SaveCancelDate();
            session.PressGuest(Intro());

            UserAgreementPopup popup = null;
            Assert.True(session.RunUntil(() => (popup = UnityEngine.Object.FindObjectOfType<UserAgreementPopup>()) != null, 10));
            // For half a second with the popup open, there is no login success and no 6302.
            session.RunFor(0.5);
            Assert.Null(login);
            Assert.Equal(0, Received("\"command\":6302"));

            popup.AcceptButtonPressed();
            Assert.True(session.RunUntil(() => login != null));
            // Accepting the terms records version 2 on the server account, and 6302 then follows
            // exactly once.
            Assert.Equal(2, session.ServerAccount().AcceptedTermsVersion);
            Assert.True(session.RunUntil(() => Received("\"command\":6302") == 1, 5));
        }

        [Fact]
        public void LostConnectionLogsInAgainAndABannedPlayerIsRefused()
        {
            session.LoginAsGuest();
            Assert.True(session.RunUntil(() => GinCamera.GetTopScene() == SceneMeta.Type.LOBBY, 5));
            Account account = session.ServerAccount();
            session.Get<LoginFailedSignal>().AddListener((type, error) => loginError = error);
            UserBan ban = null;
            session.Get<LoginFailedBecauseOfBanSignal>().AddListener(b => ban = b);
            AppModel app = session.Get<AppModel>();

            // Closing the server side of the session makes the client log in again: a second 1000
            // and LOGGED_IN. 6302 is still sent only once in total, so the post-login does not run
            // again.
            account.Session.Close();
            Assert.True(session.RunUntil(() => Received("\"command\":1000") == 2 && app.loginStatus == LoginState.LOGGED_IN, 10));
            Assert.True(account.Online);
            Assert.Equal(1, Received("\"command\":6302"));

            // A ban set before the next close makes the relogin fail with USER_BAN. The ban signal
            // carries code 93, and the client ends up NOT_LOGGED_IN.
            account.BanCode = 93;
            account.Session.Close();
            Assert.True(session.RunUntil(() => loginError != null, 10));
            Assert.Equal((int)Error.Type.USER_BAN, loginError.errorCode);
            Assert.Equal(93, ban.banCode);
            Assert.Equal(LoginState.NOT_LOGGED_IN, app.loginStatus);
        }

        [Fact]
        public void ALoginElsewhereAsksBeforeLoggingInHereAgain()
        {
            session.LoginAsGuest();
            UserModel user = session.Get<UserModel>();
            Assert.True(session.RunUntil(() => GinCamera.GetTopScene() == SceneMeta.Type.LOBBY, 5));
            Account account = session.ServerAccount();

            // Another device logs in to the same account.
            using (System.Net.Sockets.TcpClient other = new System.Net.Sockets.TcpClient("127.0.0.1", session.Server.SocketPort))
            {
                // A second TCP client sends an encrypted command 1000 frame with this player's
                // uid, the account's Hash as secret and a guest token built from the uid. An
                // error_code of 0 in the reply means the server accepted it.
                FrameCipher cipher = new FrameCipher(ServerSettings.ClientEncryptionKey);
                string token = new GuestLoginRequest { uid = user.UserId }.GetGuestToken();
                cipher.WriteFrame(other.GetStream(), "{\"command\":1000,\"uid\":\"" + user.UserId + "\",\"secret\":\"" + account.Hash + "\",\"guestToken\":\"" + token + "\"}");
                Assert.Contains("\"error_code\":0", cipher.ReadFrame(other.GetStream()));

                InfoPopup popup = null;
                // This client then shows a LOG OUT popup. For half a second the count stays at 2,
                // this client's first login plus the other client's, so nothing is sent until the
                // popup is answered.
                Assert.True(session.RunUntil(() => (popup = UnityEngine.Object.FindObjectsOfType<InfoPopup>().FirstOrDefault(p => p.headerText.text == "LOG OUT")) != null, 5));
                session.RunFor(0.5);
                Assert.Equal(2, Received("\"command\":1000"));

                // Pressing the popup's button makes this client log in again, which is the third
                // 1000. The using block keeps the other connection open until then.
                popup.DefaultButtonPressed();
                Assert.True(session.RunUntil(() => Received("\"command\":1000") == 3 && session.Get<AppModel>().loginStatus == LoginState.LOGGED_IN, 10));
            }
        }

        [Fact]
        public void LogoutFromSettingsResetsTheModelsAndDisconnects()
        {
            FB.StandInSetUser("4712", "Alan", "Turing");
            IntroScreenView intro = Intro();
            LoginResponse login = null;
            session.Get<LoginSuccessSignal>().AddListener((type, response) => login = response);
            intro.FacebookButtonPressed();
            Assert.True(session.RunUntil(() => login != null && GinCamera.GetTopScene() == SceneMeta.Type.LOBBY));
            Account account = session.ServerAccount();

            // SettingsView is added under a SettingsContextView, and the Canvas and
            // BackButtonHandler are added by hand.
            SettingsView settings = session.AddView<SettingsView>(session.AddView<SettingsContextView>());
            // The scene's settings object carries its canvas and back-key handler.
            settings.gameObject.AddComponent<Canvas>();
            settings.gameObject.AddComponent<BackButtonHandler>();
            session.RunFor(0.2);
            Assert.True(settings.fbLogoutButton.gameObject.activeSelf);
            settings.FacebookLogoutButtonPressed();
            // This wait's result is not asserted here; the scene is checked below.
            session.RunUntil(() => GinCamera.GetTopScene() == SceneMeta.Type.INTRO, 5);

            Assert.Null(session.Get<UserModel>().user);
            Assert.Equal(LoginState.NOT_LOGGED_IN, session.Get<AppModel>().loginStatus);
            // Logout closes the socket and ends the Facebook login. The server marks the account
            // offline only later, so that last check waits.
            Assert.Equal(SocketState.Closed, session.Get<INetworkService>().connectionState);
            Assert.False(FB.IsLoggedIn);
            Assert.Equal(SceneMeta.Type.INTRO, GinCamera.GetTopScene());
            Assert.True(session.RunUntil(() => !account.Online, 5));
        }

        [Fact]
        public void PingIsAnsweredAndASilentServerCountsAsLost()
        {
            session.LoginAsGuest();
            INetworkService network = session.Get<INetworkService>();

            // lastPingReceiveTime is set 100 seconds back before a ping is sent. The answer must
            // move it to within the last 5 seconds.
            TCPSocket.lastPingReceiveTime = DateTime.Now.AddSeconds(-100);
            network.Send(new PingRequest());
            Assert.True(session.RunUntil(() => TCPSocket.lastPingReceiveTime > DateTime.Now.AddSeconds(-5), 5));

            // Starts as Connected so that only a signal carrying CONNECTION_CLOSED ends the wait.
            SocketState lost = SocketState.Connected;
            session.Get<SocketDisconnectedSignal>().AddListener(state => lost = state);
            // Going 201 seconds without a ping makes the client signal CONNECTION_CLOSED. It then
            // reconnects, which gives a second 1000 and a Connected state.
            TCPSocket.lastPingReceiveTime = DateTime.Now.AddSeconds(-201);
            Assert.True(session.RunUntil(() => lost == SocketState.CONNECTION_CLOSED, 5));
            Assert.True(session.RunUntil(() => Received("\"command\":1000") == 2 && network.connectionState == SocketState.Connected, 10));
        }
    }
}
