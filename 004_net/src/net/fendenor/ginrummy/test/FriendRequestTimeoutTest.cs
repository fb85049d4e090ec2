/*
 * Joins a table as a guest and, without clicking anything in the friendship view, expects its
 * request panel to appear and then the whole view to become inactive. The friend count is expected
 * to be 0 both before and after.
 */
using System.Collections;
using IntegrationTest;
using UnityEngine;
using UnityEngine.UI;

namespace net.fendenor.ginrummy.test
{
    [DynamicTest("RootScene")]
    [Timeout(60)]
    public class FriendRequestTimeoutTest : IntegrationTestBase
    {
        protected override string TestFile()
        {
            return "friend_request_timeout.peaklog";
        }

        protected override IEnumerator RunTest()
        {
            var actions = new IEnumerator[]
            {
                LoginAsGuest(),
                WaitForLobbyScreen(30),
                ClickButton("Rookies/UI Images/Play Now", 50),
                
                WaitForGameScreen(30),
                
                AssertFriendCount(0),
                
                AssertActive("FriendshipNotificationView/RequestComponents", true, 20),
                
                AssertActive("FriendshipNotificationView", false, 20),
                
                AssertFriendCount(0),
                
                TestPass()
            };

            foreach (var action in actions)
            {
                yield return action;
            }
        }
    }
}
