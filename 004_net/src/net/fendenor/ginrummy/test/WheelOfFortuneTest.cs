/*
 * Checks the wheel of fortune flow for a fixed guest user. PlayerPrefs values set in RunTest and a
 * daily bonus flag set in SetUp come before login. The test then waits for the wheel screen and
 * spins the wheel by calling its drag handlers directly. Finally it collects and waits for the
 * lobby; TearDown clears the flag that SetUp set.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using IntegrationTest;
using UnityEngine;
using net.fendenor.gaminglib.util;
using net.fendenor.ginrummy;
using net.fendenor.ginrummy.director;
using net.fendenor.ginrummy.wheeloffortune;
using UnityEngine.EventSystems;

namespace net.fendenor.ginrummy.test
{
    [DynamicTest(TestConstants.RootScene)]
    [ExcludePlatform(RuntimePlatform.Android, RuntimePlatform.IPhonePlayer)]
    [Timeout(120f)]
    public class WheelOfFortuneTest : IntegrationTestBase
    {
        protected override IEnumerator RunTest()
        {
            // Written before the first step is yielded, so the values are already stored when
            // LoginAsGuest runs.
            PlayerPrefs.SetInt("WheelOfFortuneTutorialKey", 1);
            PlayerPrefs.SetInt("WheelOfFortuneInfoKey", 1);
            // For WOF: we set the PlayNowTutorialKey to 1 to return from lobbyModel.IsTutorial().
            PlayerPrefs.SetInt("PlayNowTutorialKey", 1);
            PlayerPrefsUtil.SetBool("PWFNNEverPlayed", false);

            var actions = new[]
            {
                LoginAsGuest(),

                AssertNotFound("WheelOfFortuneLobby", 20f), // WoF tab close autoOpen

                WaitForScreen(60, SceneMeta.Type.WHEEL_OF_FORTUNE),

                AssertNotFound("LeaveButton", 20f), // wheel of fortune normal flow close button check 
                AssertActive("InfoButton", true, 20f),
                AssertActive("Hand", true, 20f),

                Swipe(),

                AssertNotFound("InfoButton", 20f), // wheel of fortune normal flow close info button after drag check
                ClickButton("CollectButton", 50, 0f),

                WaitForScreen(60, SceneMeta.Type.LOBBY), // wheel of fortune normal flow check lobby view after collect check

                TestPass()
            };

            foreach (var action in actions)
            {
                yield return action;
            }
        }

        protected override string TestFile()
        {
            return "wheel_of_fortune.ginlog";
        }

        protected override string GetUserId()
        {
            return "-1007";
        }

        protected override void SetUp()
        {
            base.SetUp();
            // Set after base.SetUp on the shared lobbyModel. TearDown sets it back to false after
            // base.TearDown.
            lobbyModel.didReceiveDailyBonusResponse = true;
            PlayerPrefs.SetInt("pushNotificationListShown", 1);
        }

        protected override void TearDown()
        {
            base.TearDown();
            lobbyModel.didReceiveDailyBonusResponse = false;
        }
        
        /// <summary>
        /// As an iterator, the wheel lookup inside runs only when the action loop reaches this
        /// step, after the wheel screen has been awaited.
        /// </summary>
        private IEnumerator Swipe()
        {
            // GameObject.Find returns only active objects and gives null when none matches. In
            // that case GetComponent throws and this step fails.
            GameObject wheelObject = GameObject.Find("WheelOfFortune");
            var wofRotation = wheelObject.GetComponent<WheelOfFortuneRotation>();

            PointerEventData beginData = new PointerEventData(null);
            beginData.position = new Vector2(100, 100);
            wofRotation.OnBeginDrag(beginData);

            PointerEventData dragData = new PointerEventData(null);
            // The drag goes from (100,100) to (100,200), so the delta (0,100) equals the position
            // change. OnEndDrag then gets that final position.
            dragData.delta = (new Vector2(0, 100));
            dragData.position = new Vector2(100, 200);
            wofRotation.OnDrag(dragData);

            PointerEventData endData = new PointerEventData(null);
            endData.position = new Vector2(100, 200);
            wofRotation.OnEndDrag(endData);
            
            yield return null;
        }
    }
}
