using System.Collections;
using UnityEngine;

namespace net.fendenor.ginrummy.test {
    /// <summary>
    /// Integration test in GameScene, excluded on Android and iOS, with a 180-second timeout. As a
    /// guest it presses Play Now and waits, then dismisses the InfoPopup, and it runs this cycle
    /// twice. The log file drives the kick for lacking chips.
    /// </summary>
    [IntegrationTest.ExcludePlatform(RuntimePlatform.Android, RuntimePlatform.IPhonePlayer)]
    [IntegrationTest.DynamicTest("GameScene")]
    [IntegrationTest.Timeout(180)]
    public class NotEnoughChipsKickTest : IntegrationTestBase {
        protected override string TestFile() {
            return "Assets/Editor/Test/JsonFiles/integrationtests/not_enough_chips_kick.peaklog";
        }

        protected override IEnumerator RunTest() {
            // Each cycle uses Wait(5) followed by Wait(45), which adds up to the wait before the
            // popup is dismissed.
            var actions = new IEnumerator[] {
            LoginAsGuest(),
            Wait(4),
            ClickButton("Rookies/UI Images/Play Now"),
            Wait(5),
            Wait(45),
            ClickButton("InfoPopup(Clone)/DefaultButton"),
            Wait(10),
            ClickButton("Rookies/UI Images/Play Now"),
            Wait(5),
            Wait(45),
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
