using System.Collections;
using UnityEngine;

namespace net.fendenor.ginrummy.test {
    /// <summary>
    /// Integration test in GameScene, excluded on Android and iOS, with a 180-second timeout,
    /// covering the friendship flow against the table opponent.
    /// </summary>
    [IntegrationTest.ExcludePlatform(RuntimePlatform.Android, RuntimePlatform.IPhonePlayer)]
    [IntegrationTest.DynamicTest("GameScene")]
    [IntegrationTest.Timeout(180)]
    public class FriendRequestSendReceiveTest : IntegrationTestBase {
        protected override string TestFile() {
            return "Assets/Editor/Test/JsonFiles/integrationtests/friend_request_send_receive.peaklog";
        }

        protected override IEnumerator RunTest() {
            // The friend count starts at 1. A first add request is rejected and the count stays at
            // 1. A second request is accepted and the count becomes 2, and removing the friend
            // drops it back to 1. After card 24 is thrown, an incoming request is accepted with
            // GreenButton, giving 2 again. A last removal is confirmed with RedButton, and the
            // test checks that the notification view is hidden. Each AssertFriendCount therefore
            // depends on every step before it, so reordering the steps breaks the later counts.
            var actions = new IEnumerator[] {
                LoginAsGuest(),
                Wait(5),
                AssertFriendCount(1),
                ClickButton("Rookies/UI Images/Play Now"),
                Wait(25),
                ClickGameObject("OpponentPlayerView"),
                Wait(3),
                ClickButton("AddFriendButton"),
                Wait(7),
                AssertActive("FriendshipNotificationView/ReplyComponents", true),
                AssertText("FriendshipNotificationView/ReplyComponents/CenteredInfoText", "SORRY... Alex K. REJECTED YOUR FRIEND REQUEST.", 30),
                Wait(2),
                AssertFriendCount(1),
                ClickButton("FriendshipNotificationView/ReplyComponents/CloseButton"),
                ClickButton("PassButton"),
                Wait(2),
                ClickGameObject("OpponentPlayerView"),
                Wait(2),
                AssertActive("TopCanvas/FriendshipNotificationView", false),

                ClickButton("AddFriendButton"),
                Wait(8),
                AssertText("FriendshipNotificationView/ReplyComponents/CenteredInfoText", "CONGRATULATIONS!\nYOU AND Alex K. ARE GAME FRIENDS NOW! YOU CAN ASK & SHARE FREE COINS BETWEEN EACH OTHER.", 30),
                AssertActive("FriendshipNotificationView/ReplyComponents", true),
                Wait(2),

                AssertFriendCount(2),
                ClickButton("FriendshipNotificationView/ReplyComponents/CloseButton"),
                Wait(2),

                ClickGameObject("OpponentPlayerView"),
                Wait(2),
                ClickButton("RemoveFriendButton"),
                Wait(2),
                AssertFriendCount(1),
                PickFromDeckAndThrow(24),
                Wait(9),
                AssertText("FriendshipNotificationView/RequestComponents/InfoText", "Alex K. WANTS TO BE YOUR GAME FRIENDS?", 30),
                AssertActive("FriendshipNotificationView/RequestComponents", true),
                AssertActive("TopCanvas/FriendshipNotificationView/ReplyComponents", false),
                ClickButton("FriendshipNotificationView/RequestComponents/GreenButton"),
                Wait(2),

                AssertFriendCount(2),
                ClickButton("FriendshipNotificationView/ReplyComponents/CloseButton"),
                Wait(4),

                ClickGameObject("OpponentPlayerView"),
                Wait(2),
                ClickButton("RemoveFriendButton"),
                Wait(8),
                ClickButton("RedButton"),
                Wait(8),
                AssertActive("TopCanvas/FriendshipNotificationView", false),

                TestPass()
            };
            foreach (var action in actions) {
                yield return action;
            }
        }
    }
}
