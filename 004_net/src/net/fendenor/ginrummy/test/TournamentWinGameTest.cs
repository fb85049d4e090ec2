/*
 * Starts a tournament game from a guest login and, once play returns to the tournament scene,
 * expects the profile position to move from 2 to 3.
 */
using IntegrationTest;
using System.Collections;

namespace net.fendenor.ginrummy.test
{
    [Timeout(300f)]
    [DynamicTest(TestConstants.RootScene)]
    public class TournamentWinGameTest : IntegrationTestBase
    {
        protected override IEnumerator RunTest()
        {
            yield return LoginAsGuest();

            yield return WaitForTournamentScene(30f);
            yield return AssertTournamentProfilePosition(2, 30f);

            yield return AssertText(TestConstants.TournamentPlayButtonText, "<size=70>PLAY</size>", 30f);
            yield return ClickButton(TestConstants.TournamentPlayButton);
            yield return WaitForGameScreen(30f);

            // The test makes no moves after this hand check and simply waits for the tournament
            // scene, so the game has to end without input from this test.
            yield return AssertCardsInHandNotNull(new[] { 46, 25, 48, 2, 22, 13, 5, 39, 10, 51 });

            yield return WaitForTournamentScene(30f);
            yield return Wait(6);
            yield return AssertTournamentProfilePosition(3, 30f);

            yield return TestPass();
        }

        protected override string TestFile()
        {
            return "Tournament/TournamentWinGameTest.peaklog";
        }
    }
}
