/*
 * Integration test that logs in as a guest, enters a game from the lobby, returns to the lobby,
 * reaches a game screen again, and expects the start popup to show "Jordan K." as the name.
 */
using IntegrationTest;
using net.fendenor.ginrummy.director;
using System.Collections;

namespace net.fendenor.ginrummy.test
{
    [DynamicTest("RootScene"), Timeout(120)]
    public class LeaveAndJoinAnotherGameBeforeGameSceneShownTest : IntegrationTestBase
    {
        protected override string TestFile()
        {
            return "LeaveAndJoinAnotherGameBeforeGameSceneShownTest.ginlog";
        }

        protected override IEnumerator RunTest()
        {
            // The lobby wait placed between the two game-screen waits makes the test require a
            // return to the lobby before the second game screen counts.
            IEnumerator[] actions =
            {
                LoginAsGuest(),
                WaitForLobbyScreen(30),      
                ClickButton("Rookies/UI Images/Play Now", 50),
                WaitForGameScreen(30),
                WaitForLobbyScreen(30),
                WaitForGameScreen(30),
                AssertText("GameStartPopup(Clone)/Inline/Right/Name", "Jordan K.", 30),
                TestPass(),
            };

            // Each step's enumerator is yielded in array order, so the steps run in the sequence
            // listed above.
            foreach (var action in actions)
                yield return action;
        }
    }
}
