using System.Collections;
using UnityEngine;

namespace net.fendenor.ginrummy.test {
    /// <summary>
    /// Integration test in GameScene, excluded on Android and iOS, with a 600-second timeout. After
    /// Facebook connect, collect and Play Now it picks card 13 from the pile and moves it within
    /// the hand. It then draws and throws 43, picks 21 and throws card 18.
    /// </summary>
    [IntegrationTest.ExcludePlatform(RuntimePlatform.Android, RuntimePlatform.IPhonePlayer)]
    [IntegrationTest.DynamicTest("GameScene")]
    [IntegrationTest.Timeout(600)]
    public class CardOnMouseDownForRawIndexTest : IntegrationTestBase {
        protected override string TestFile() {
            return "Assets/Editor/Test/JsonFiles/integrationtests/card_on_mouse_down_for_raw_index.ginlog";
        }

        protected override IEnumerator RunTest() {
            // MoveCardInHand and ThrowCard take an extra float argument, passed here as 15.0f and
            // 0.5f.
            var actions = new IEnumerator[] {
            FacebookConnect(),
            Wait(5),
            ClickButton("CollectButton"),
            Wait(5),
            ClickButton("Rookies/UI Images/Play Now"),
            Wait(25),
            PickFromPile(13),
            Wait(5),
            MoveCardInHand(13,31, 15.0f),
            Wait(5),
            PickFromDeckAndThrow(43),
            Wait(25),
            PickFromPile(21),
            Wait(5),
            ThrowCard(18, 0.5f),
            Wait(30),
            TestPass()
            };
            foreach (var action in actions) {
                yield return action;
            }
        }
    }
}
