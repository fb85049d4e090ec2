/*
 * Logs in as a guest and expects to reach the tournament scene straight away, skipping the lobby
 * steps of the join flow, with the profile position already at 2.
 */
using IntegrationTest;
using System.Collections;

namespace net.fendenor.ginrummy.test
{
    [Timeout(300f)]
    [DynamicTest(TestConstants.RootScene)]
    public class TournamentReconnectTest : IntegrationTestBase
    {
        protected override IEnumerator RunTest()
        {
            yield return LoginAsGuest();

            yield return WaitForTournamentScene(30f);

            yield return AssertTournamentProfilePosition(2, 30f);

            yield return TestPass();
        }

        protected override string TestFile()
        {
            return "Tournament/TournamentReconnectTest.peaklog";
        }
    }
}
