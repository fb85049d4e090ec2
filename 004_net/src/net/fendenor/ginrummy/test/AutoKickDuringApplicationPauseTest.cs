/*
 * Scripts a guest session that joins a table and, instead of playing normally, takes the listed
 * pass and pick actions. It then expects the info popup's header and body text about removal from
 * the table, and dismisses the popup. RunTest builds the step array and yields each step in order,
 * so each step is consumed only after the one before it. SetUp marks both the daily bonus and
 * quest event responses as received, and TearDown clears both.
 */
using System.Collections;
using IntegrationTest;
using net.fendenor.ginrummy.game;
using UnityEngine;
using Object = UnityEngine.Object;

namespace net.fendenor.ginrummy.test
{
    /// <summary>
    /// Same scene, 180 limit and platform exclusions as ApplicationPauseDuringKnockTest.
    /// </summary>
    [DynamicTest("RootScene")]
    [Timeout(60 * 3)]
    [ExcludePlatform(RuntimePlatform.Android, RuntimePlatform.IPhonePlayer)]
    public class AutoKickDuringApplicationPauseTest : IntegrationTestBase
    {
        protected override IEnumerator RunTest()
        {
            var actions = new IEnumerator[]
            {
                LoginAsGuest(),
                WaitForLobbyScreen(30),
                ClickButton("Rookies/UI Images/Play Now", 50),
                WaitForGameScreen(30),
                
                ///***** THREE Times overall passing TURN ****///////
                
                ClickButton("PassButton", 50),
                PickFromDeck(30),
                PickFromPileWithTimeout(51, 30),
                PickFromPileAndThrow(10,13),

                ///****** They should be kicked out table right now  ***///////

                AssertText("InfoPopup(Clone)/Header/TextMeshPro Text", "SORRY...", 30),
                AssertText("InfoPopup(Clone)/Inline/TextMeshPro Text", "You hadn't played 3 in a row on your turns and you were kicked out from table.", 30),
                ClickButton("InfoPopup(Clone)/DefaultButton", 50),
                
                TestPass(),
            };

            foreach (var action in actions)
            {
                yield return action;
            }
        }

        protected override string TestFile()
        {
            return "auto_kick_cannot_find_card_exception.ginlog";
        }

        protected override void SetUp()
        {
            base.SetUp();
            lobbyModel.didReceiveDailyBonusResponse = true;
            lobbyModel.didReceiveQuestEventResponse = true;
        }

        protected override void TearDown()
        {
            base.TearDown();
            lobbyModel.didReceiveDailyBonusResponse = false;
            // Both flags are reset after the base teardown, so the next test does not inherit
            // them.
            lobbyModel.didReceiveQuestEventResponse = false;
        }

        protected override string GetUserId()
        {
            return "-1007";
        }
    }
}
