using System.Collections;
using UnityEngine;

namespace net.fendenor.ginrummy.test {
    /// <summary>
    /// Integration test in GameScene, excluded on Android and iOS, with a 600-second timeout. After
    /// Facebook connect and collect it presses Play Now, then opens the menu and inbox, collects
    /// everything and presses back twice while the game continues. It then passes, draws from the
    /// deck and picks card 10 from the pile.
    /// </summary>
    [IntegrationTest.ExcludePlatform(RuntimePlatform.Android, RuntimePlatform.IPhonePlayer)]
    [IntegrationTest.DynamicTest("GameScene")]
    [IntegrationTest.Timeout(600)]
    public class CardOnMouseDownForNullIndexTest : IntegrationTestBase {
        protected override string TestFile() {
            return "Assets/Editor/Test/JsonFiles/integrationtests/card_on_mouse_down_for_null_index.ginlog";
        }

        protected override IEnumerator RunTest() {
            // The inbox visit happens between Play Now and the first pass, so the card clicks that
            // follow take place after the table has been covered and uncovered.
            var actions = new IEnumerator[] {
                FacebookConnect(),
                Wait(5),
                ClickButton("CollectButton"),
                Wait(5),
                ClickButton("Rookies/UI Images/Play Now"),
                Wait(15),
                ClickButton("MenuButton"),
                Wait(2),
                ClickButton("InboxButton"),
                Wait(2),
                ClickButton("CollectAll"),
                Wait(12),
                ClickButton("BackButton"),
                Wait(2),
                ClickButton("BackButton"),
                Wait(30),
                ClickButton("PassButton"),
                Wait(20),
                PickFromDeck(),
                Wait(30),
                PickFromPile(10),
                Wait(10),
                TestPass()
            };
            foreach (var action in actions) {
                yield return action;
            }
        }
    }
}
