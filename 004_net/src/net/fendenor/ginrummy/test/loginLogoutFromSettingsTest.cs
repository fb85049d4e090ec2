/*
 * Integration test that logs in as a guest, opens settings and presses FbLoginButton, checks the
 * lobby profile's level and chips text, then reopens settings, presses FbLogoutButton and expects
 * the intro screen.
 */
using IntegrationTest;
using net.fendenor.ginrummy.director;
using System.Collections;

namespace net.fendenor.ginrummy.test
{
    [DynamicTest("RootScene"), Timeout(120)]
    public class LoginLogoutFromSettingsTest : IntegrationTestBase
    {
        protected override IEnumerator RunTest()
        {
            // Settings must be opened a second time before logout because the login step ends back
            // on the lobby screen.
            IEnumerator[] actions =
            {
                LoginAsGuest(),
                WaitForLobbyScreen(30),
                ClickButton("Settings", 50),
                WaitForSettingsScreen(30),
                ClickButton("FbLoginButton", 50),
                WaitForLobbyScreen(30),
                AssertText("LobbyProfileView/LevelText", "level: 99", 30),
                AssertText("LobbyProfileView/ChipsText", "1", 30),
                ClickButton("Settings", 50),
                WaitForSettingsScreen(30),
                ClickButton("FbLogoutButton", 50),
                WaitForScreen(30, SceneMeta.Type.INTRO),
                TestPass(),
            };

            foreach (var action in actions)
                yield return action;
        }

        protected override string TestFile()
        {
            return "loginLogoutFromSettings.peaklog";
        }
    }
}
