/*
 * Joins a table and makes one draw-and-throw move. It then expects a new game start popup whose
 * right side shows a name, chip count and level matching fixed strings.
 */
using System.Collections;
using IntegrationTest;
using UnityEngine;
using UnityEngine.UI;

namespace net.fendenor.ginrummy.test
{
    [DynamicTest("RootScene")]
    [Timeout(60 * 5)]
    public class GameEndOpponentLeavesAnotherGameBegins : IntegrationTestBase
    {
        protected override string TestFile()
        {
            return "opponent_leaves_before_game_end_second_game_begins.ginlog";
        }

        protected override IEnumerator RunTest()
        {
            var actions = new IEnumerator[]
            {
                LoginAsGuest(),
                WaitForLobbyScreen(30),
                ClickButton("Rookies/UI Images/Play Now", 50),
                Wait(10),
                PickFromDeckAndThrow(41, 30),

                WaitForObject("GameStartPopup(Clone)", 60),
                
                AssertText("GameStartPopup(Clone)/Inline/Right/Name", "Sam K.", 30),
                AssertText("GameStartPopup(Clone)/Inline/Right/Chips", "4,134", 30),
                AssertText("GameStartPopup(Clone)/Inline/Right/LevelStar/Level", "16", 30),

                TestPass(),
            };
            
            foreach (var action in actions)
            {
                yield return action;
            }
        }
    }
}
