/*
 * Shows the level-up reward popup: it fills in the chip reward from the user's level and config
 * and works out an optional rewarded-ad bonus. It then plays its own scale-in animation and a
 * staged reveal of the reward breakdown. ActivateAnimation decides the layout first, hiding the
 * watch-ad button unless an ad can be shown, and only afterwards sets up the button label and
 * sends the "see" event. The bonus computed on activation is reused by the watch button's click
 * events and ad request. Pressing the watch button consumes the pending completed-level event id
 * before the popup dismisses.
 */
using System.Collections;
using DG.Tweening;
using net.fendenor.ginrummy.signals;
using Wellezo.GinRummyPlus.Analytics;
using strange.extensions.mediation.impl;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Wellezo.Dravalin.Services;
using Wellezo.Dravalin.Services.Track;

namespace net.fendenor.ginrummy
{
        using gaminglib.util;

        public class LevelUpPopup : Popup
        {
                [Inject]
                public TransparentBackgroundController transparentBackgroundController { get; set; }

                [Inject]
                public RewardedAdManager rewardedAdManager { get; set; }

                [Inject]
                public VideoAdModel videoAdModel { get; set; }

                [Inject]
                public UserModel userModel { get; set; }

                [Inject]
                public ZTrackHelper zTrackHelper { get; set; }

                [Inject]
                public IZTrackManager zTrackManager { get; set; }

                [SerializeField]
                private RectTransform lightsTransform;

                [SerializeField]
                private RectTransform closeButtonTransform;

                [SerializeField]
                private AnimationCurve launchAnimationCurve;

                [SerializeField]
                private AnimationCurve chipsAnimationCurve;

                [SerializeField]
                private AnimationCurve infoChipsAnimationCurve;

                [SerializeField]
                private TextMeshProUGUI levelText;

                [SerializeField]
                private TextMeshProUGUI chipsText;

                [SerializeField]
                private TextMeshProUGUI completedLevelText;

                [SerializeField]
                private TextMeshProUGUI xText;

                [SerializeField]
                private TextMeshProUGUI bonusPerLevelText;

                [SerializeField]
                private RewardedAdWatchButton rewardedAdWatchButton;

                /// <summary>
                /// Chip bonus offered for watching the level-up ad. It is set on each activation
                /// and read by WatchButtonPressed and SendAdPerformanceEvent.
                /// </summary>
                private long adBonus;

                /// <summary>
                /// Replaces the base opening animation with a curve-driven scale of the whole
                /// popup. Because the base version is not called, OpeningAnimation and its
                /// CanvasGroup fade are not used here.
                /// </summary>
                protected override IEnumerator ActivateAnimation()
                {
                        // Without a user or config there is nothing to display, so the popup
                        // resets the background tint and dismisses itself at once.
                        if (userModel.user == null || userModel.config == null)
                        {
                                transparentBackgroundController.ResetColor();
                                Dismiss();
                                yield break;
                        }

                        int currentLevel = userModel.user.level;
                        levelText.text = completedLevelText.text = currentLevel.ToString();
                        // The reward is the level times the per-level coefficient; for example,
                        // level 12 with a coefficient of 500 gives 6000 chips.
                        long reward = currentLevel * userModel.config.chips_coefficient_per_level;
                        chipsText.text = reward.GetFormattedChipString();
                        bonusPerLevelText.text = userModel.config.chips_coefficient_per_level.ToString();

                        // Integer percent of the reward, truncated: 6000 chips at 50 percent gives
                        // 3000, and 7 chips at 50 percent gives 3. Without level_up settings
                        // there is no ad bonus.
                        adBonus = videoAdModel.data != null && videoAdModel.data.level_up != null
                                ? reward * videoAdModel.data.level_up.bonus_percent / 100
                                : 0;
                        // Must run before SetWatchButton, which relies on the button's active
                        // state to know whether the ad setup passed the checks.
                        ArrangeButtons();

                        // Turns the lights by -45 degrees a second, building on each loop, so they
                        // keep spinning until the tween is killed.
                        lightsTransform
                        .DOBlendableLocalRotateBy(new Vector3(0, 0, -45), 1, RotateMode.Fast)
                        .SetEase(Ease.Linear)
                        .SetLoops(-1, LoopType.Incremental);

                        // The reveal and the button setup wait for this 0.5-second launch scale to
                        // finish.
                        yield return AnimateTransform(launchAnimationCurve, gameObject.transform, 0.5f);

                        // Not awaited, so the staged chip reveal runs while the watch button
                        // starts its heartbeat.
                        StartCoroutine(StartChipAnimations());
                        SetWatchButton();
                }

                /// <summary>
                /// Plays the close sound, runs the dismiss callbacks and notifies the manager in
                /// the same frame, without the base closing scale and fade.
                /// </summary>
                protected override IEnumerator DeactivateAnimation()
                {
                        audioManager.PlaySfx("Popup close", true);
                        OnDismiss();
                        popupManager.PopupDismissed(this);

                        yield return null;
                }

                /// <summary>
                /// Without a pending completed-level event there is no ad to claim, and the press
                /// only dismisses the popup.
                /// </summary>
                public void WatchButtonPressed()
                {
                        if (userModel.completedLevelEventId != 0)
                        {
                                // One generated id tags the monetization event and the ad request,
                                // so the click and the ad can be matched later.
                                string adId = System.Guid.NewGuid().ToString();

                                zTrackHelper.SendAdMonetizationEvent("click", "level_up", (int)adBonus, adId);
                                SendAdPerformanceEvent("click");

                                var customData = new RewardedAdManager.LevelUpData()
                                {
                                        event_id = userModel.completedLevelEventId.ToString(),
                                };

                                var request = new RewardedAdManager.ShowRequest()
                                {
                                        serviceEndPoint = "level_up",
                                        placement = "level_up",
                                        customData = customData,
                                        reward = adBonus,
                                        adId = adId,
                                        adType = "rewarded",
                                };

                                rewardedAdManager.ShowAd(request);
                                // Clearing the id stops another press from requesting an ad for
                                // the same level-up until a new event id is stored.
                                userModel.completedLevelEventId = 0;
                        }

                        Dismiss();
                }

                public void CloseLevelUpPopup()
                {
                        Dismiss();
                }

                /// <summary>
                /// The back button closes the popup the same way as the close button.
                /// </summary>
                public override void HandleBackButton()
                {
                        CloseLevelUpPopup();
                }

                protected override string PopupOpenAudioClipName()
                {
                        return "LevelUp popup open";
                }

                /// <summary>
                /// Timeline: the level, "x" and per-level bonus labels pop at 0, 0.2 and 0.4
                /// seconds, each over 0.4 seconds. All three are hidden at 1.4 seconds, and the
                /// total chips label pops over one second.
                /// </summary>
                private IEnumerator StartChipAnimations()
                {
                        StartCoroutine(AnimateTransform(infoChipsAnimationCurve, completedLevelText.transform, 0.4f));
                        yield return new WaitForSeconds(0.2f);
                        StartCoroutine(AnimateTransform(infoChipsAnimationCurve, xText.transform, 0.4f));
                        yield return new WaitForSeconds(0.2f);
                        StartCoroutine(AnimateTransform(infoChipsAnimationCurve, bonusPerLevelText.transform, 0.4f));
                        yield return new WaitForSeconds(1);
                        completedLevelText.gameObject.SetActive(false);
                        xText.gameObject.SetActive(false);
                        bonusPerLevelText.gameObject.SetActive(false);

                        // Waits one frame between hiding the breakdown and showing the total.
                        yield return null;

                        StartCoroutine(AnimateTransform(chipsAnimationCurve, chipsText.transform, 1f));
                }

                /// <summary>
                /// Each frame, sets a uniform scale equal to the curve value at elapsed/duration,
                /// so curve values above 1 give an overshoot. The object is switched on first, so
                /// hidden labels become visible when their animation starts.
                /// </summary>
                private IEnumerator AnimateTransform(AnimationCurve curve, Transform aTransform, float duration)
                {
                        aTransform.gameObject.SetActive(true);
                        aTransform.localScale = Vector3.zero;
                        Vector3 vectorOne = Vector3.one;
                        float elapsedTime = 0;

                        while (elapsedTime <= duration)
                        {
                                float percent = elapsedTime / duration;
                                float t = curve.Evaluate(percent);
                                aTransform.localScale = vectorOne * t;

                                elapsedTime += Time.deltaTime;
                                yield return null;
                        }

                        // The loop exits once elapsed time passes the duration, so the last
                        // evaluated point can fall short of the curve's end. This line sets the
                        // final scale to exactly one.
                        aTransform.localScale = Vector3.one;
                }

                /// <summary>
                /// Sends a rewarded level-up pop-up performance event for the given state ("see" or
                /// "click"), with the current ad bonus as a coin reward.
                /// </summary>
                private void SendAdPerformanceEvent(string state)
                {
                        string reward = zTrackHelper.GetAdReward(adBonus, "coin");
                        var taxonomy = new Taxonomy("rewarded", "level_up", "pop_up", state, zTrackHelper.GetUserChipGemLevel());
                        zTrackManager.SendAdPerformanceEvent(taxonomy, reward);
                }

                /// <summary>
                /// Keeps the watch button only when level_up ad data exists and is marked to show,
                /// a completed-level event is pending, ads are enabled and a level_up ad is loaded.
                /// Otherwise it hides the button.
                /// </summary>
                private void ArrangeButtons()
                {
                        bool isAdReady = videoAdModel.data != null && videoAdModel.data.level_up != null && videoAdModel.data.level_up.show && userModel.completedLevelEventId != 0;
                        isAdReady = isAdReady && RewardedAdManager.IsAdEnabled && rewardedAdManager.IsLoaded("level_up");

                        if (isAdReady)
                        {
                                return;
                        }
                        rewardedAdWatchButton.gameObject.SetActive(false);
                        // With the watch button hidden, the close button moves to x = 0 and keeps
                        // its vertical position.
                        closeButtonTransform.anchoredPosition = new Vector2(0, closeButtonTransform.anchoredPosition.y);
                }

                /// <summary>
                /// An active button here means ArrangeButtons kept it during this activation, so
                /// level_up is known to be non-null below.
                /// </summary>
                private void SetWatchButton()
                {
                        if (!rewardedAdWatchButton.gameObject.activeSelf)
                        {
                                return;
                        }

                        int percent = videoAdModel.data.level_up.bonus_percent;
                        // A bonus of 100 percent reads "DOUBLE\nREWARDS"; 50 percent reads "ADD
                        // +50%\nREWARDS".
                        var info = percent == 100 ? "DOUBLE\nREWARDS" : "ADD +" + percent + "%\nREWARDS";
                        rewardedAdWatchButton.SetInfo(info);
                        rewardedAdWatchButton.StartHeartbeat();

                        SendAdPerformanceEvent("see");
                }
        }
}
