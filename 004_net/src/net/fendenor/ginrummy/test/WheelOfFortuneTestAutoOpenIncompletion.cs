/*
 * Integration test for a guest whose wheel-of-fortune challenges were not completed. The test
 * expects the wheel screen to open on its own after login, with a missed-rewards notification. It
 * swipes the wheel and checks that the leave and info buttons remain, then leaves to the lobby.
 * The RunTest actions are run one after another by yielding each enumerator. SetUp and TearDown
 * switch the lobby model's daily-bonus flag on and back off around the run.
 */
using System;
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
using UnityEngine.UI.Extensions;

namespace net.fendenor.ginrummy.test
{
    [IntegrationTest.DynamicTest("RootScene")]
    [IntegrationTest.ExcludePlatform(RuntimePlatform.Android, RuntimePlatform.IPhonePlayer)]
    [IntegrationTest.Timeout(120f)]
    public class WheelOfFortuneTestAutoOpenIncompletion : IntegrationTestBase
    {
        protected override IEnumerator RunTest()
        {
            // BEGIN TUTORIAL INIT
            PlayerPrefs.SetInt("WheelOfFortuneTutorialKey", 1);
            PlayerPrefs.SetInt("WheelOfFortuneInfoKey", 1);
            PlayerPrefs.SetInt("PlayNowTutorialKey", 1);

            PlayerPrefsUtil.SetBool("PWFNNEverPlayed", false);
            // END TUTORIAL INIT

            var actions = new [] {
                RemoveKey(),
                LoginAsGuest(),
                WaitForScreen(60f, SceneMeta.Type.WHEEL_OF_FORTUNE),

		AssertActive("LeaveButton", true),
		AssertActive("InfoButton", true),
		AssertActive("NotificationView", true),
		AssertText("NotificationView/NotificationText", "You couldn't complete any challenges & missed amazing rewards."),
		AssertNotFound("LeftGlow"),
		AssertNotFound("RightGlow"),
		AssertActive("WheelOfFortune/InfoText", true),

		Swipe(),

		AssertActive("LeaveButton", true),
		AssertActive("InfoButton", true),

                ClickButton("LeaveButton/Button"),
                WaitForScreen(60f, SceneMeta.Type.LOBBY),
                TestPass()
            };

            // RemoveKey and Swipe are iterator methods, so their bodies run only when yielded
            // here, in array order, and not when the array is built.
            foreach (var action in actions)
            {
                yield return action;
            }
        }

        protected override string TestFile()
        {
            return "wheel_of_fortune_auto_open_incompletion.ginlog";
        }

        /// <summary>
        /// This id must match the one passed to GetWheelOfFortuneExpireDisplayKey in RemoveKey, or
        /// the wrong key would be deleted.
        /// </summary>
        protected override string GetUserId()
        {
            return "-1007";
        }

        protected override void SetUp()
        {
            base.SetUp();
            // Preset so the lobby does not wait on a daily bonus response during the test.
            lobbyModel.didReceiveDailyBonusResponse = true;
            PlayerPrefs.SetInt("pushNotificationListShown", 1);
        }

        protected override void TearDown()
        {
            base.TearDown();
            lobbyModel.didReceiveDailyBonusResponse = false;
        }

        /// <summary>
        /// Written as an iterator so the deletion happens in sequence with the other actions.
        /// </summary>
        private IEnumerator RemoveKey()
        {
            PlayerPrefs.DeleteKey(GinRummyConstants.GetWheelOfFortuneExpireDisplayKey("-1007"));
            yield break;
        }

        /// <summary>
        /// Feeds a synthetic upward drag of 100 pixels straight to the wheel's drag handlers,
        /// without going through the event system. It then yields one frame so the wheel can react
        /// before the next assertion.
        /// </summary>
        IEnumerator Swipe()
        {
            GameObject wheelObject = GameObject.Find("WheelOfFortune");
            WheelOfFortuneRotation wofRotation = wheelObject.GetComponent<WheelOfFortuneRotation>();
            var beginData = new PointerEventData(null)
            {
                position = new  Vector2(100.0f, 100.0f)
            };
            wofRotation.OnBeginDrag(beginData);

            var dragData = new PointerEventData(null)
            {
                delta = new  Vector2(0.0f, 100.0f),
                position = new  Vector2(100.0f, 200.0f)
            };
            wofRotation.OnDrag(dragData);

            var endData = new PointerEventData(null)
            {
                position = new  Vector2(100.0f, 200.0f)
            };
            wofRotation.OnEndDrag(endData);

            yield return null;
        }
    }
}
