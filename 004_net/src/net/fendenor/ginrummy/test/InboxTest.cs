/*
 * Walks the inbox from the lobby. It checks the footer badge count, opens the inbox and the coins
 * tab, and collects a single entry. It then uses Collect All, which leads to the buy coins screen
 * and back to the lobby. Screens are awaited by SceneMeta type rather than by object lookups.
 */
using System.Collections;
using IntegrationTest;
using net.fendenor.ginrummy.director;
using UnityEngine;
using UnityEngine.UI;

namespace net.fendenor.ginrummy.test
{
    [DynamicTest("RootScene")]
    [Timeout(60 * 10)]
    public class InboxTest : IntegrationTestBase
    {
        protected override string TestFile()
        {
            return "inbox.ginlog";
        }

        protected override IEnumerator RunTest()
        {
            var actions = new IEnumerator[]
            {
                FacebookConnect(),
                
                WaitForScreen(20, SceneMeta.Type.LOBBY),

                Run(() =>
                {
                    userModel.lockedFeatures = null;
                }),
                
                AssertText("LobbyCanvas/Footer/Inbox/Indicator/Count", "10", 30),
                
                ClickButton("LobbyCanvas/Footer/Inbox", 50),
                
                WaitForScreen(20, SceneMeta.Type.INBOX),
                
                Wait(1),
                AssertText("CollectCoinsTab/Tab/Notification/Text", "7", 30),
                
                ClickButton("CollectCoinsTab/Tab", 50),
                
                AssertActive("CollectCoins#675955825", true, 20),
                
                ClickButton("CollectCoins#675955825/Content/Collect/Image/Button", 50),
                
                AssertNotFound("CollectCoins#675955825", 20),
                
                ClickButton("CollectCoinsTab/Canvas/Footer/CollectAll", 50),
                
                WaitForScreen(20, SceneMeta.Type.BUY_COINS),
                
                ClickButton("BuyCoinsView/Classic/BackButton", 50),
                
                WaitForScreen(20, SceneMeta.Type.LOBBY),
                
                TestPass()
            };

            foreach (var action in actions)
            {
                yield return action;
            }
        }

        /// <summary>
        /// Polls each frame for a TabView of expectedType among the direct children of the
        /// InboxView. It ends as soon as one matches, or once timeout has passed as measured by
        /// Time.time.
        /// </summary>
        private IEnumerator WaitForInboxTab(TabView.TabType expectedType, float timeout = 30)
        {
            var inboxView = FindObjectOfType<InboxView>();
            // This assumes an InboxView exists when called. The child count is read once, so
            // children added later are not scanned.
            var childCount = inboxView.transform.childCount;
        
            TabView tabView = null;
            var startTime = Time.time;
            // For example, with startTime 10 and timeout 30, polling continues through Time.time
            // 40 and stops after it. Running out of time just ends the coroutine.
            while (Time.time - startTime <= timeout)
            {
                for (var i = 0; i < childCount; i++)
                {
                    var t = inboxView.transform.GetChild(i).GetComponent<TabView>();
                    if (t != null)
                    {
                        // Later children overwrite earlier ones, so only the last TabView in child
                        // order is tested against expectedType, and it is kept across frames.
                        tabView = t;
                    }
                }

                if (tabView != null && tabView.Type == expectedType)
                {
                    yield break;
                }
                
                // yield return null resumes the loop on the next frame.
                yield return null;
            }
        }
    }
}
