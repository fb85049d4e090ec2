/*
 * Logs in straight into a game, ends the hand with the Gin Button and opens the inbox from the
 * menu. It then expects the meld screen and the next game screen to follow, with the inbox gone,
 * PassButton active and a fixed set of hand cards present. Its user id override selects a
 * different account from the other guest tests.
 */
using System.Collections;
using IntegrationTest;
using UnityEngine;

namespace net.fendenor.ginrummy.test
{
    [DynamicTest("RootScene")]
    [Timeout(60 * 2)]
    [ExcludePlatform(RuntimePlatform.Android, RuntimePlatform.IPhonePlayer)]
    public class InboxBeforeMeldAfterGameFinished : IntegrationTestBase
    {
        protected override IEnumerator RunTest()
        {
            var actions = new IEnumerator[]
            {
                LoginAsGuest(),
                
                WaitForGameScreen(60),

                PickFromPileWithTimeout(10, 30),
                
                ClickButton("Gin Button", 50),
                
                ClickButton("MenuButton", 50),
                
                Run(() =>
                {
                    userModel.lockedFeatures = null;
                }),
                
                ClickButton("InboxButton", 50),
                
                AssertActive("InboxView", true, 20),
                
                Send(1, 0),

                WaitForMeldScreen(60),
                
                WaitForGameScreen(60),

                AssertNotFound("InboxView", 20),
                AssertActive("PassButton", true, 20),
                AssertCardsInHandNotNull(new []{26, 30, 31, 39, 38, 3, 20, 44, 1, 43}),
                
                TestPass()
            };

            foreach (var action in actions)
            {
                yield return action;
            }
        }

        protected override string TestFile()
        {
            return "InboxBeforeMeldAfterGameFinished.ginlog";
        }

        protected override string GetUserId()
        {
            return "-75647";
        }
    }
}
