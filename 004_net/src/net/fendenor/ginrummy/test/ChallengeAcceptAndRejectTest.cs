/*
 * Enables the challenge setting in player prefs and logs in. It then issues three Send(1, 5)
 * steps, each answered through the challenge popup: two with LeaveButton and the last with
 * AcceptButton, after which the game screen is awaited. SetUp and TearDown set and clear the daily
 * bonus and quest event flags.
 */
using System.Collections;
using IntegrationTest;
using net.fendenor.gaminglib.util;
using UnityEngine;
using UnityEngine.UI;

namespace net.fendenor.ginrummy.test
{
    [DynamicTest("RootScene")]
    [Timeout(60 * 3)]
    public class ChallengeAcceptAndRejectTest : IntegrationTestBase
    {
        protected override string TestFile()
        {
            return "ChallengeAcceptAndRejectTest.peaklog";
        }

        protected override IEnumerator RunTest()
        {
            // This is written before the step array is built, so the preference is already true
            // when login starts. It is not reset in TearDown.
            PlayerPrefsUtil.SetBool("ChallengeSettingsKey", true);
            
            // The popup paths include (Clone), the suffix Unity gives to instantiated copies of a
            // prefab.
            var actions = new IEnumerator[]
            {
                LoginAsGuest(),
                WaitForLobbyScreen(30),
                
                Send(1, 5),
                ClickButton("ChallengePopup(Clone)/LeaveButton",50, 5),
                Send(1, 5),
                ClickButton("ChallengePopup(Clone)/LeaveButton", 50,5),
                Send(1, 5),
                ClickButton("ChallengePopup(Clone)/AcceptButton", 50, 5),
                
                WaitForGameScreen(30),
                
                TestPass(),
            };

            foreach (var action in actions)
            {
                yield return action;
            }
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
            lobbyModel.didReceiveQuestEventResponse = false;
        }
    }
}
