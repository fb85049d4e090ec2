/*
 * Integration test for the first visit to the wheel of fortune from the lobby footer. The stored
 * info flag is deleted, so the wheel's info panel must appear. The test opens and closes the first
 * description and then the info panel, then leaves back to the lobby. Each action runs in the
 * order listed.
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

namespace net.fendenor.ginrummy.test
{
    [IntegrationTest.DynamicTest("RootScene")]
    [IntegrationTest.ExcludePlatform(RuntimePlatform.Android, RuntimePlatform.IPhonePlayer)]
    [IntegrationTest.Timeout(120f)]
    public class WheelOfFortuneTestFirstOpen : IntegrationTestBase
    {
        protected override IEnumerator RunTest()
        {
            // BEGIN TUTORIAL INIT
            PlayerPrefs.SetInt("WheelOfFortuneTutorialKey", 1);
            // Deleting this key, rather than setting it, is what makes the wheel's info panel
            // appear on entry.
            PlayerPrefs.DeleteKey("WheelOfFortuneInfoKey");
            PlayerPrefs.SetInt("PlayNowTutorialKey", 1);

            PlayerPrefsUtil.SetBool("PWFNNEverPlayed", false);
            // END TUTORIAL INIT


            var actions = new [] {
                LoginAsGuest(),
                WaitForScreen(30f, SceneMeta.Type.LOBBY),

                AssertActive("Footer/WheelOfFortuneLobbyButton"),
                ClickButton("Footer/WheelOfFortuneLobbyButton"),

                WaitForScreen(30f, SceneMeta.Type.WHEEL_OF_FORTUNE),
                AssertActive("WheelOfFortuneInfo"),
                AssertNotFound("Description1"),

                ClickButton("Info1/InfoButton"),
                AssertActive("Description1"),

                ClickButton("Info1/Description1/CloseButton"),
                AssertNotFound("Description1"),

                ClickButton("WheelOfFortuneInfo/CloseButton"),
                AssertNotFound("WheelOfFortuneInfo"),

                ClickButton("LeaveButton/Button"),
                WaitForScreen(30f, SceneMeta.Type.LOBBY),
                TestPass()
            };

            // Each action enumerator starts only when yielded here, so the steps run strictly in
            // the order listed.
            foreach (var action in actions)
            {
                yield return action;
            }
        }

        protected override string TestFile()
        {
            return "wheel_of_fortune_first_open.ginlog";
        }

        protected override string GetUserId()
        {
            return "-1007";
        }

        protected override void SetUp()
        {
            base.SetUp();
            // Preset so the lobby does not wait on a daily bonus response; TearDown clears it
            // again.
            lobbyModel.didReceiveDailyBonusResponse = true;
        }

        protected override void TearDown()
        {
            base.TearDown();
            lobbyModel.didReceiveDailyBonusResponse = false;
        }
    }
}
