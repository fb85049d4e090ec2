/*
 * After connecting, checks the friends footer indicator, opens the friends list, joins the first
 * friend cell and waits for the game screen.
 */
using System.Collections;
using IntegrationTest;
using UnityEngine;
using UnityEngine.UI;

namespace net.fendenor.ginrummy.test
{
    [DynamicTest("RootScene")]
    [Timeout(60 * 3)]
    public class FriendListJoinTest : IntegrationTestBase
    {
        protected override string TestFile()
        {
            return "friend_list_join.ginlog";
        }

        protected override IEnumerator RunTest()
        {
            var actions = new IEnumerator[]
            {
                FacebookConnect(),
                WaitForLobbyScreen(30),
                
                AssertText("Footer/Friends/Indicator/Count", "2", 10),
                ClickButton("Footer/Friends", 50),
                ClickButton("FriendCell_0/JoinFriendButton", 50),
                
                WaitForGameScreen(30),
                
                TestPass(),
            };
            foreach (var action in actions)
            {
                yield return action;
            }
        }
    }
}
