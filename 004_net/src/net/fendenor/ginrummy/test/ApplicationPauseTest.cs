/*
 * Integration test in GameScene, excluded on Android and iOS, with a 600-second timeout; it points
 * at a log file under the integration tests folder. As a guest it presses Play Now, passes and
 * draws from the deck, then checks that card 23 is on top of the pile, picks it and throws card
 * 12.
 */
using System.Collections;
using UnityEngine;

namespace net.fendenor.ginrummy.test {
    [IntegrationTest.ExcludePlatform(RuntimePlatform.Android, RuntimePlatform.IPhonePlayer)]
    [IntegrationTest.DynamicTest("GameScene")]
    [IntegrationTest.Timeout(600)]
    public class ApplicationPauseTest : IntegrationTestBase {
        protected override string TestFile() {
            return "Assets/Editor/Test/JsonFiles/integrationtests/application_paused_test.peaklog";
        }

        protected override IEnumerator RunTest() {
            // The steps are iterator calls, so none of them runs until the loop below yields it.
            var actions = new IEnumerator[] {
                LoginAsGuest(),
                Wait(2),
                ClickButton("Rookies/UI Images/Play Now"),
                Wait(20),
                ClickButton("PassButton"),
                Wait(8),
                PickFromDeck(),
                Wait(30),
                AssertTopPileCard(23),
                PickFromPileAndThrow(23, 12),
                Wait(2),
                TestPass()
            };
            // The steps are yielded one by one in array order.
            foreach (var action in actions) {
                yield return action;
            }
        }
    }
}
