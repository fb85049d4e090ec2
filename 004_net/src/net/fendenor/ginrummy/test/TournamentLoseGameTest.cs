/*
 * After a guest login that lands directly in the tournament scene, starts a tournament game and
 * leaves it through the menu's leave and confirm buttons. It expects the profile position to read
 * 2 both before the game and after returning.
 */
using IntegrationTest;
using System.Collections;

namespace net.fendenor.ginrummy.test
{
    [Timeout(300f)]
    [DynamicTest(TestConstants.RootScene)]
    public class TournamentLoseGameTest : IntegrationTestBase
    {
        protected override IEnumerator RunTest()
        {
            yield return LoginAsGuest();

            yield return WaitForTournamentScene(30f);
            yield return AssertTournamentProfilePosition(2, 30f);

            yield return ClickButton(TestConstants.TournamentPlayButton);
            yield return WaitForGameScreen(30f);

            // Leave game
            yield return ClickButton(TestConstants.BUTTON_MENU);
            yield return ClickButton("LeaveButton");
            // The confirm button belongs to an instantiated popup, so its path needs the "(Clone)"
            // suffix.
            yield return ClickButton("ConfirmPopup(Clone)/Yes", 50, 5);

            yield return WaitForTournamentScene(30f);
            yield return Wait(6);
            yield return AssertTournamentProfilePosition(2, 30f);

            yield return TestPass();
        }

        protected override string TestFile()
        {
            return "Tournament/TournamentLoseGameTest.peaklog";
        }
    }
}
