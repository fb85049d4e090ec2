using System.Collections;
using UnityEngine;

namespace net.fendenor.ginrummy.test {
    /// <summary>
    /// Integration test in GameScene, excluded on Android and iOS, with a 180-second timeout. After
    /// Facebook connect, collect and Play Now it picks card 35 from the pile and throws 32, then
    /// checks card 32 in the hand with the false flag. It repeats this with card 45 and finally
    /// looks for card 45 in the pile.
    /// </summary>
    [IntegrationTest.ExcludePlatform(RuntimePlatform.Android, RuntimePlatform.IPhonePlayer)]
    [IntegrationTest.DynamicTest("GameScene")]
    [IntegrationTest.Timeout(180)]
    public class ReloadGamePileEmptyTest : IntegrationTestBase {
        protected override string TestFile() {
            return "Assets/Editor/Test/JsonFiles/integrationtests/reload_game_pile_empty.ginlog";
        }

        protected override IEnumerator RunTest() {
            // FindCardsInHand(false, 32) runs right after each throw, so it checks the hand as it
            // stands once card 32 has been thrown.
            var actions = new IEnumerator[] {
                FacebookConnect(),
                Wait(5),
                ClickButton("CollectButton"),
                Wait(2),
                ClickButton("Rookies/UI Images/Play Now"),
                Wait(15),
                PickFromPileAndThrow(35, 32),
                Wait(10),
                FindCardsInHand(false, 32),
                PickFromPileAndThrow(45, 32),
                Wait(10),
                FindCardsInHand(false, 32),
                FindCardInPile(45),
                TestPass()
            };
            foreach (var action in actions) {
                yield return action;
            }
        }
    }
}
