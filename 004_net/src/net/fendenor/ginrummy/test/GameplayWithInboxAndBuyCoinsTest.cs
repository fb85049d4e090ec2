/*
 * Opens the inbox from the in-game menu mid-hand, collects everything, and lands on the buy coins
 * screen. It keeps playing from there, returns to the game screen, and finally checks the hand.
 * The steps run strictly in the order they are yielded from the array.
 */
using System.Collections;
using IntegrationTest;
using UnityEngine;
using UnityEngine.UI;
using Object = UnityEngine.Object;

namespace net.fendenor.ginrummy.test
{
    [DynamicTest("RootScene")]
    [Timeout(60 * 3)]
    public class GameplayWithInboxAndBuyCoinsTest : IntegrationTestBase
    {
        protected override string TestFile()
        {
            return "GameplayWithInboxAndBuyCoinsTest.ginlog";
        }

        protected override IEnumerator RunTest()
        {
            var actions = new IEnumerator[]
            {
                LoginAsGuest(),
                WaitForLobbyScreen(30),
                
                Run(() =>
                {
                    // lockedFeatures is cleared between the lobby wait and the Play Now click,
                    // before the menu and inbox buttons are used.
                    userModel.lockedFeatures = null;
                }),
                
                ClickButton("Rookies/UI Images/Play Now", 50),
                
                ClickButton("MenuButton", 50),
                ClickButton("InboxButton", 50),
                ClickButton("CollectAll", 50),
                
                //In buyCoins Screen
                WaitForBuyCoinsScreen(30),

                PickFromDeckAndThrow(17, 30),
                
                ClickButton("NotificationView/CloseButton", 50),

                ClickButton("Classic/BackButton", 50),
                
                WaitForGameScreen(30),
                
                PickFromPileAndThrow(35, 52),
                
                FindCardsInHand(45, new [] {46, 47, 33, 34, 35, 15, 4, 18, 22}),
               
                Wait(5),
                
                TestPass()
            };
            
            foreach (var action in actions)
            {
                yield return action;
            }
        }
    }
}
