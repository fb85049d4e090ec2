/*
 * Integration test for the wheel-of-fortune panel inside a game. After a guest login, the test
 * opens the panel from its button and waits for the toggle animation to end. It then closes the
 * free-spin view and checks that the panel is gone. The actions run one after another by yielding
 * each enumerator.
 */
using System.Collections;
using System.Collections.Generic;
using net.fendenor.ginrummy.director;
using net.fendenor.ginrummy.wheeloffortune;
using net.fendenor.gaminglib.util;
using DG.Tweening;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Events;
using UnityEngine.TestTools;
using UnityEngine.UI;
using UnityEngine.Networking;

namespace net.fendenor.ginrummy.test
{
    [IntegrationTest.DynamicTest("RootScene")]
    [IntegrationTest.ExcludePlatform(RuntimePlatform.Android, RuntimePlatform.IPhonePlayer)]
    [IntegrationTest.Timeout(120f)]
    public class WheelOfFortuneTestPanel : IntegrationTestBase
    {
        protected override IEnumerator RunTest()
        {
            // BEGIN TUTORIAL INIT
            PlayerPrefs.SetInt("WheelOfFortuneTutorialKey", 1);
            PlayerPrefs.SetInt("WheelOfFortuneTableTutorialKey", 1);
            // END TUTORIAL INIT

            var actions = new [] {
                LoginAsGuest(),
                WaitForGameScreen(30f),
                AssertNotFound("WheelOfFortunePanel"),
                ClickButton("WheelOfFortunePanelButton"),
                AssertActive("WheelOfFortunePanel"),
                WaitForToggleAnimationFinished(),
                ClickButton("WheelOfFortunePanel/FreeSpin/CloseButton"),
                AssertNotFound("WheelOfFortunePanel"),
                TestPass()
            };

            foreach (var action in actions)
            {
                yield return action;
            }
        }

        protected override string TestFile()
        {
            return "wheel_of_fortune_panel.ginlog";
        }

        protected override string GetUserId()
        {
            return "-1007";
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

        /// <summary>
        /// Polls until a WheelOfFortunePanel exists and its toggleAnimation field is null, failing
        /// with the given message after 30 seconds.
        /// </summary>
        private IEnumerator WaitForToggleAnimationFinished()
        {
            AssertionDelegate assertion = () =>
            {
                var panel = FindObjectOfType<WheelOfFortunePanel>();
                if (panel == null)
                {
                    return false;
                }

                // Casting to object makes this a reference check, skipping any overloaded == on
                // the field's type.
                return (object) panel.toggleAnimation == null;
            };

            yield return AssertWithTimeout(assertion, "Expecting toggle animation to be null",
                30f);
        }
    }
}
