/*
 * Logs in as a guest, opens the friends footer, joins the first friend cell, closes a chip offer
 * notification and dismisses the info popup that follows. The daily bonus flag is set for the run
 * and cleared after it.
 */
using System.Collections;
using IntegrationTest;
using UnityEngine;
using Object = UnityEngine.Object;

namespace net.fendenor.ginrummy.test
{
    [DynamicTest("RootScene")]
    [Timeout(60 * 10)]
    [ExpectExceptions("Coroutine couldn't be started because the the game object 'Card #13' is inactive!", "Coroutine couldn't be started because the the game object 'Pile' is inactive!")]
    public class AutoKickTest : IntegrationTestBase
    {
        protected override IEnumerator RunTest()
        {
            var actions = new IEnumerator[]
            {
                LoginAsGuest(),
                ClickButton("LobbyCanvas/Footer/Friends", 50f, 2f),
                ClickButton("FriendCell_0/JoinFriendButton", 50, 2),
                ClickButton("ChipOfferNotificationView(Clone)/CloseButtonBackground/CloseButton", 100f, 2f),
                ClickButton("InfoPopup(Clone)/DefaultButton", 100, 2),
                TestPass()
            };

            foreach (var action in actions)
            {
                yield return action;
            }
        }

        protected override string TestFile()
        {
            return "auto_kick.peaklog";
        }

        protected override void SetUp()
        {
            base.SetUp();
            lobbyModel.didReceiveDailyBonusResponse = true;
        }

        protected override void TearDown()
        {
            base.TearDown();
            lobbyModel.didReceiveDailyBonusResponse = false;
        }

        protected override string GetUserId()
        {
            return "-74638";
        }
    }
}
