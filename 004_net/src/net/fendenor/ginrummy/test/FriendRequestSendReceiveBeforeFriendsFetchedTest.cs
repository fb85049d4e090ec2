/*
 * Runs the same friend request sequence as the after-fetched variant, but joins a table without
 * opening the friends list first, so each expected count is one lower: 0, 0, 1, 0, 1. The steps
 * are a rejected request, an accepted one, and a removal that brings up an incoming request panel.
 * That request is accepted with GreenButton, and the friend is removed again through RedButton.
 */
using System.Collections;
using IntegrationTest;
using UnityEngine;
using UnityEngine.UI;

namespace net.fendenor.ginrummy.test
{
    [DynamicTest("RootScene")]
    [Timeout(60 * 3)]
    public class FriendRequestSendReceiveBeforeFriendsFetchedTest : IntegrationTestBase
    {
        protected override string TestFile()
        {
            return "friend_request_send_receive_before_friends_fetched.peaklog";
        }

        protected override IEnumerator RunTest()
        {
            var actions = new IEnumerator[]
            {
                LoginAsGuest(),
                WaitForLobbyScreen(30),
                ClickButton("Rookies/UI Images/Play Now", 50),

                // Before friends fetched, the friend game list not fetch yet
                AssertFriendCount(0),
                ClickGameObject("OpponentPlayerView", 50),
                
                ClickButton("AddFriendButton", 50, 2),
                
                //REJECTED
                
                AssertActive("FriendshipNotificationView/ReplyComponents", true, 20),
                
                AssertText("FriendshipNotificationView/ReplyComponents/CenteredInfoText", "SORRY... Alex M. REJECTED YOUR FRIEND REQUEST.", 30),
                AssertFriendCount(0),
                
                ClickButton("FriendshipNotificationView/ReplyComponents/CloseButton", 50),
                
                //ACCEPTED
                
                ClickGameObject("OpponentPlayerView", 50),
                ClickButton("AddFriendButton", 50, 2),
                
                AssertText("FriendshipNotificationView/ReplyComponents/CenteredInfoText", "CONGRATULATIONS!\nYOU AND Alex M. ARE GAME FRIENDS NOW! YOU CAN ASK & SHARE FREE COINS BETWEEN EACH OTHER.", 30),
                
                AssertActive("FriendshipNotificationView/ReplyComponents", true, 20),
                
                ClickButton("FriendshipNotificationView/ReplyComponents/CloseButton", 50, 2),
                AssertFriendCount(1),
                
                ClickGameObject("OpponentPlayerView", 50),
                
                ClickButton("RemoveFriendButton", 50, 2),
                
                AssertText("FriendshipNotificationView/RequestComponents/InfoText", "Alex M. WANTS TO BE YOUR GAME FRIENDS?", 30),
                AssertActive("FriendshipNotificationView/RequestComponents", true, 20),
                AssertActive("FriendshipNotificationView/ReplyComponents", false, 20),
                AssertFriendCount(0),
                
                ClickButton("FriendshipNotificationView/RequestComponents/GreenButton", 50),
                ClickButton("FriendshipNotificationView/ReplyComponents/CloseButton", 50, 2),
                AssertFriendCount(1),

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
