/*
 * Connects, opens the create-table dialog from the Rookies panel, confirms it with CreateButton,
 * and passes once the game screen appears.
 */
using System.Collections;
using IntegrationTest;
using UnityEngine;
using UnityEngine.UI;

namespace net.fendenor.ginrummy.test
{
    [DynamicTest("RootScene")]
    [Timeout(60 * 3)]
    public class CreateTableTest : IntegrationTestBase
    {
        protected override string TestFile()
        {
            return "CreateTableTest.peaklog";
        }

        protected override IEnumerator RunTest()
        {
            // Unlike the other connect tests, no WaitForLobbyScreen step follows FacebookConnect
            // here, so the Create click is the very next step.
            var actions = new IEnumerator[]
            {
                FacebookConnect(),
                ClickButton("Rookies/UI Images/Create", 50),
                ClickButton("CreateTableUI/CreateButton", 50),
                
                WaitForGameScreen(30),
                
                TestPass()
            };
            
            foreach (var action in actions)
            {
                yield return action;
            }
        }
    }
}
