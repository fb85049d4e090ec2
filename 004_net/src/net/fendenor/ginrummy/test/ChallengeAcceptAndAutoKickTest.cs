using System.Collections;
using UnityEngine;

namespace net.fendenor.ginrummy.test {
    /// <summary>
    /// Integration test in GameScene, excluded on Android and iOS, with a 180-second timeout. As a
    /// guest it leaves the challenge popup twice, accepts the third challenge and the game start
    /// popup, then looks for cards 48, 7, 29, 50, 49 and 24 in the pile in turn. Finally it
    /// dismisses the InfoPopup.
    /// </summary>
    [IntegrationTest.ExcludePlatform(RuntimePlatform.Android, RuntimePlatform.IPhonePlayer)]
    [IntegrationTest.DynamicTest("GameScene")]
    [IntegrationTest.Timeout(180)]
    public class ChallengeAcceptAndAutoKickTest : IntegrationTestBase {
        protected override string TestFile() {
            return "Assets/Editor/Test/JsonFiles/integrationtests/challenge_accept_auto_kick.peaklog";
        }

        protected override IEnumerator RunTest() {
            // The two LeaveButton clicks must come before AcceptButton, because each click targets
            // whichever ChallengePopup clone is showing at that moment.
            var actions = new IEnumerator[] {
                LoginAsGuest(),
                Wait(7),
                ClickButton("ChallengePopup(Clone)/LeaveButton"),
                Wait(7),
                ClickButton("ChallengePopup(Clone)/LeaveButton"),
                Wait(4),
                ClickButton("ChallengePopup(Clone)/AcceptButton"),
                Wait(8),
                ClickButton("GameStartPopup(Clone)/AcceptButton"),
                Wait(15),
                FindCardInPile(48),
                Wait(6),
                FindCardInPile(7),
                Wait(20),
                FindCardInPile(29),
                Wait(10),
                FindCardInPile(50),
                Wait(20),
                FindCardInPile(49),
                Wait(15),
                FindCardInPile(24),
                Wait(21),
                ClickButton("InfoPopup(Clone)/DefaultButton"),
                Wait(5),
                TestPass()
            };
            foreach (var action in actions) {
                yield return action;
            }
        }
    }
}
