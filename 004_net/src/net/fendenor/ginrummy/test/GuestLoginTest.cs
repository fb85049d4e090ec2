/*
 * Logs in as a guest with user id -1007 and checks three lobby labels against fixed strings: the
 * play button text, the formatted chip count and the level line.
 */
using System.Collections;
using IntegrationTest;
using UnityEngine;
using UnityEngine.UI;
using Object = UnityEngine.Object;

namespace net.fendenor.ginrummy.test
{
    [DynamicTest("RootScene")]
    [Timeout(60 * 2)]
    [ExcludePlatform(RuntimePlatform.Android, RuntimePlatform.IPhonePlayer)]
    public class GuestLoginTest : IntegrationTestBase
    {
        protected override IEnumerator RunTest()
        {
            var actions = new IEnumerator[]
            {
                LoginAsGuest(),
                WaitForLobbyScreen(30),

                AssertText("Beginners/Fonts/PlayNowText", "PLAY NOW", 30),
                AssertText("LobbyProfileView/ChipsText", "2,596", 30),
                AssertText("LobbyProfileView/LevelText", "level: 4", 30),

                TestPass(),
            };

            foreach (var action in actions)
            {
                yield return action;
            }
        }

        protected override string TestFile()
        {
            return "guest_login.peaklog";
        }

        /// <summary>
        /// Overrides the base user id with the same value that the two application pause tests use.
        /// </summary>
        protected override string GetUserId()
        {
            return "-1007";
        }
    }
}
