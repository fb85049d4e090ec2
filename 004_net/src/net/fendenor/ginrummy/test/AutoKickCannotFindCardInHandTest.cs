/*
 * Integration test in GameScene, excluded on Android and iOS, with a 600-second timeout and its
 * own log file. As a guest it collects, presses Play Now, passes, draws from the deck twice and
 * then draws and throws card 18. It then expects an InfoPopup header reading "SORRY..." and
 * dismisses that popup.
 */
using System.Collections;
using UnityEngine;

namespace net.fendenor.ginrummy.test {
    [IntegrationTest.ExcludePlatform(RuntimePlatform.Android, RuntimePlatform.IPhonePlayer)]
    [IntegrationTest.DynamicTest("GameScene")]
    [IntegrationTest.Timeout(600)]
    public class AutoKickCannotFindCardInHandTest : IntegrationTestBase {
        protected override string TestFile() {
            return "Assets/Editor/Test/JsonFiles/integrationtests/auto_kick_cannot_find_card_exception.ginlog";
        }

        protected override IEnumerator RunTest() {
            // The step order matters: the popup assertion comes only after the third deck action
            // and its wait.
            var actions = new IEnumerator[] {
                LoginAsGuest(),
                Wait(5),
                ClickButton("CollectButton"),
                Wait(2),
                ClickButton("Rookies/UI Images/Play Now"),
                Wait(15),
                ClickButton("PassButton"),
                Wait(5),
                PickFromDeck(),
                Wait(5),
                PickFromDeck(),
                Wait(5),
                PickFromDeckAndThrow(18),
                Wait(10),
                AssertText("InfoPopup(Clone)/Header/TextMeshPro Text", "SORRY...", 30),
                ClickButton("InfoPopup(Clone)/DefaultButton"),
                TestPass()
            };
            foreach (var action in actions) {
                yield return action;
            }
        }
    }
}
