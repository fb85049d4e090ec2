/*
 * After connecting and joining a table, draws card 43 and confirms it is in hand. It then moves 43
 * within the hand with MoveCardInHand and expects 43 on top of the pile and gone from the hand.
 */
using System.Collections;
using IntegrationTest;

namespace net.fendenor.ginrummy.test
{
    [DynamicTest("RootScene")]
    [Timeout(60 * 3)]
    public class AutoplayWhileCardWasDraggingTest : IntegrationTestBase
    {
        protected override string TestFile()
        {
            return "autoplayWhileCardWasDragging.ginlog";
        }

        protected override IEnumerator RunTest()
        {
            // There is no SetUp override, so the lobby flags that other tests set are left as the
            // base leaves them.
            var actions = new IEnumerator[]
            {
                FacebookConnect(),
                WaitForLobbyScreen(30),
                ClickButton("Rookies/UI Images/Play Now", 50),
                WaitForGameScreen(30),
                
                PickFromDeck(43),
                AssertCardsInHandNotNull(new []{43}),
                MoveCardInHand(43,52, 4),
                AssertTopPileCard(43, 30),
                AssertCardsInHandIsNull(new []{43}),
                
                TestPass(),
            };
            foreach (var action in actions)
            {
                yield return action;
            }
        }
    }
}
