/*
 * Runs a scripted guest session that joins a table from the lobby, plays a turn that ends with the
 * Gin Button, and then checks the top pile card, the deck count and a fixed set of hand cards.
 * RunTest lists the steps and yields them in order. SetUp and TearDown wrap the run by setting and
 * then clearing the lobby model's daily bonus flag.
 */
using System.Collections;
using IntegrationTest;
using net.fendenor.ginrummy.game;
using UnityEngine;
using Object = UnityEngine.Object;

namespace net.fendenor.ginrummy.test
{
    /// <summary>
    /// The test uses RootScene, has a Timeout of 180 (60 * 3), and is excluded on Android and
    /// iPhone players.
    /// </summary>
    [DynamicTest("RootScene")]
    [Timeout(60 * 3)]
    [ExcludePlatform(RuntimePlatform.Android, RuntimePlatform.IPhonePlayer)]
    public class ApplicationPauseDuringKnockTest : IntegrationTestBase
    {
        protected override IEnumerator RunTest()
        {
            var actions = new IEnumerator[]
            {
                LoginAsGuest(),
                WaitForLobbyScreen(30),
                ClickButton("Rookies/UI Images/Play Now", 50),
                WaitForGameScreen(30),
                
                AssertActive("PassButton", isActive: true, timeout: 30),

                //Knock Turn
                PickFromPileAndThrow(9,15),
                PickFromPileWithTimeout(10, 30),
                ClickButton("GroupSortButton", 50),
                ClickButton("Gin Button", 50),
                AssertActive("PassButton", isActive: true, timeout: 60),
                
                AssertTopPileCard(24, 30),
                CheckDeckStackCount(31, 10),
                AssertCardsInHandNotNull(new[] { 39, 46, 37, 1, 25, 44, 14, 27, 9, 22 }),
                TestPass(),
            };

            foreach (var action in actions)
            {
                yield return action;
            }
        }

        protected override string TestFile()
        {
            return "knock_finished_application_pause_test.ginlog";
        }

        protected override void SetUp()
        {
            base.SetUp();
            // The flag is set after the base setup has run. TearDown sets it back to false, so
            // later tests start with it cleared.
            lobbyModel.didReceiveDailyBonusResponse = true;
        }

        protected override void TearDown()
        {
            base.TearDown();
            lobbyModel.didReceiveDailyBonusResponse = false;
        }

        protected override string GetUserId()
        {
            return "-1007";
        }
    }
}
