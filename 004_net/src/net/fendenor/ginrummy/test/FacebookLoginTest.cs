/*
 * Connects, runs WaitForLobbyScreen(30) and passes, all under a Timeout of 90 rather than a
 * multiple of 60.
 */
using System.Collections;
using IntegrationTest;

namespace net.fendenor.ginrummy.test
{
    [DynamicTest("RootScene")]
    [Timeout(90)]
    public class FacebookLoginTest : IntegrationTestBase
    {
        protected override IEnumerator RunTest()
        {
            var actions = new IEnumerator[]
            {
                FacebookConnect(),
                WaitForLobbyScreen(30),
                TestPass(),
            };

            foreach (var action in actions)
            {
                yield return action;
            }
        }

        protected override string TestFile()
        {
            return "facebook_login.ginlog";
        }
    }
}
