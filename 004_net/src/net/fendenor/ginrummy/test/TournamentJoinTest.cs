/*
 * Drives a guest from login through the lobby into the tournament scene, checks the join button's
 * label, and joins. It then checks that the reward and profile views appear, that the same button
 * text turns into the PLAY label, and that the profile position reads 0.
 */
using IntegrationTest;
using System.Collections;

namespace net.fendenor.ginrummy.test
{
    [Timeout(300f)]
    [DynamicTest(TestConstants.RootScene)]
    public class TournamentJoinTest : IntegrationTestBase
    {
        protected override IEnumerator RunTest()
        {
            yield return LoginAsGuest();

            yield return WaitForLobbyScreen(30f);
            yield return AssertActive(TestConstants.TournamentJoinButton, true, 20f);
            yield return ClickButton(TestConstants.TournamentJoinButton);
            yield return WaitForTournamentScene(30f);

            yield return AssertActive(TestConstants.TournamentPlayButton, true, 20f);
            // The expected text is "JOIN FOR \n<sprite=1>30,000". The space before the newline and
            // the comma in the amount are part of the exact match.
            yield return AssertText(TestConstants.TournamentPlayButtonText, string.Format("JOIN FOR \n<sprite=1>{0}", "30,000"), 30f);

            yield return ClickButton(TestConstants.TournamentPlayButton);

            yield return AssertActive(TestConstants.TournamentRewardProfile, true, 20f);
            yield return AssertActive(TestConstants.TournamentRewardCounter, true, 20f);
            yield return AssertActive(TestConstants.TournamentProfile, true, 20f);
            yield return AssertText(TestConstants.TournamentPlayButtonText, "<size=70>PLAY</size>", 30f);

            yield return Wait(6);

            yield return AssertTournamentProfilePosition(0, 30f);

            yield return TestPass();
        }

        protected override string TestFile()
        {
            return "Tournament/TournamentJoinTest.peaklog";
        }
    }
}
