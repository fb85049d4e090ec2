/*
 * Opens the buy coins widget from the lobby and switches between its Coins and Gems panels through
 * each panel's Passive tab. After every tab click it checks that one panel is active and the other
 * inactive, then closes the widget.
 */
using System.Collections;
using IntegrationTest;
using UnityEngine;
using UnityEngine.UI;

namespace net.fendenor.ginrummy.test
{
    [DynamicTest("RootScene")]
    [Timeout(60 * 2)]
    [ExcludePlatform(RuntimePlatform.Android, RuntimePlatform.IPhonePlayer)]
    public class BuyCoinsWidgetTest : IntegrationTestBase
    {
        protected override IEnumerator RunTest()
        {
            // The order of checks matters: clicking Coins/Tabs/Passive must show Gems, and
            // clicking Gems/Tabs/Passive must bring Coins back. So each panel's Passive tab
            // switches to the other panel.
            var actions = new IEnumerator[]
            {
                LoginAsGuest(),
                WaitForLobbyScreen(30),

                ClickButton("GetCoinsButton", 50),
                AssertActive("BuyCoinsWidget/Coins", true, 20),

                ClickButton("BuyCoinsWidget/Coins/Tabs/Passive", 50),
                AssertActive("BuyCoinsWidget/Coins", false, 20),
                AssertActive("BuyCoinsWidget/Gems", true, 20),

                ClickButton("BuyCoinsWidget/Gems/Tabs/Passive", 50),
                AssertActive("BuyCoinsWidget/Coins", true, 20),
                AssertActive("BuyCoinsWidget/Gems", false, 20),

                ClickButton("BuyCoinsWidget/Close", 50),
                
                TestPass(),
            };
            
            foreach (var action in actions)
            {
                yield return action;
            }
            
        }

        protected override string TestFile()
        {
            return "BuyCoinsWidgetTest.ginlog";
        }
    }
}
