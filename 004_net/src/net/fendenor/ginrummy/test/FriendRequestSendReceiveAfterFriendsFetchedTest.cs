/*
 * Exercises the friend request flow at a table after the friends list has been opened from the
 * lobby, so the count starts at 1. It sends a request that is rejected and a second that is
 * accepted, then removes the friend. That removal brings up an incoming request, which is accepted
 * before a final removal through RedButton. AssertFriendCount tracks the count between steps as 1,
 * 1, 2, 1, 2.
 */
using System.Collections;
using IntegrationTest;
using UnityEngine;
using UnityEngine.UI;

namespace net.fendenor.ginrummy.test
{
    [DynamicTest("RootScene")]
    [Timeout(60 * 3)]
    public class FriendRequestSendReceiveAfterFriendsFetchedTest : IntegrationTestBase
    {
        protected override string TestFile()
        {
            return "friend_request_send_receive_after_friends_fetched.peaklog";
        }

        protected override IEnumerator RunTest()
        {
            var actions = new IEnumerator[]
            {
                LoginAsGuest(),
                WaitForLobbyScreen(30),
                ClickButton("Footer/Friends", 50),
                ClickButton("Rookies/UI Images/Play Now", 50),
                AssertFriendCount(1),
                ClickGameObject("OpponentPlayerView", 50),
                ClickButton("AddFriendButton", 50, 2),
                
                //REJECTED
                
                AssertActive("FriendshipNotificationView/ReplyComponents", true, 20),
                
                AssertText("FriendshipNotificationView/ReplyComponents/CenteredInfoText", "SORRY... Alex M. REJECTED YOUR FRIEND REQUEST.", 30),
                AssertFriendCount(1),
                
                ClickButton("FriendshipNotificationView/ReplyComponents/CloseButton", 50),
                
                //ACCEPTED
                
                ClickGameObject("OpponentPlayerView", 50),
                ClickButton("AddFriendButton", 50, 2),
                
                AssertText("FriendshipNotificationView/ReplyComponents/CenteredInfoText", "CONGRATULATIONS!\nYOU AND Alex M. ARE GAME FRIENDS NOW! YOU CAN ASK & SHARE FREE COINS BETWEEN EACH OTHER.", 30),
                
                AssertActive("FriendshipNotificationView/ReplyComponents", true, 20),
                
                ClickButton("FriendshipNotificationView/ReplyComponents/CloseButton", 50, 2),
                
                AssertFriendCount(2),
                ClickGameObject("OpponentPlayerView", 50),
                
                ClickButton("RemoveFriendButton", 50, 2),
                
                AssertText("FriendshipNotificationView/RequestComponents/InfoText", "Alex M. WANTS TO BE YOUR GAME FRIENDS?", 30),
                
                AssertActive("FriendshipNotificationView/RequestComponents", true, 20),
                AssertActive("FriendshipNotificationView/ReplyComponents", false, 20),
                AssertFriendCount(1),
                
                ClickButton("FriendshipNotificationView/RequestComponents/GreenButton", 50),
                ClickButton("FriendshipNotificationView/ReplyComponents/CloseButton", 50, 2),
                AssertFriendCount(2),
                
                // For the sake of this test, clean up
                ClickGameObject("OpponentPlayerView", 50),
                ClickButton("RemoveFriendButton", 50, 2),
                ClickButton("RedButton", 50, 2),
                Wait(5),

                TestPass()
            };

            foreach (var action in actions)
            {
                yield return action;
            }
        }
    }
}
