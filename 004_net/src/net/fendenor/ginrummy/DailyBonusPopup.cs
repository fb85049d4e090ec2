/*
 * Runs the daily bonus popup: it shows the streak, level and friend parts of the bonus, a
 * seven-day streak row and the collect options, then pays out and dismisses. SetPopup must run
 * first, because it fills the texts and stores totalBonus, extraBonus, bonusWithAd and
 * rewardedAdEnabled. Later steps read those fields: the opening animation, the button handlers,
 * the tracking events and LateDismiss. Every payout path ends in DismissWithCoinAnimation, which
 * plays flying coins and, after a short wait, dispatches the credited amount before dismissing.
 * The ad path waits for the rewarded-ad signals, which are filtered by the "daily_bonus" trigger,
 * and pays bonusWithAd only when the ad completes.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using DG.Tweening;

using strange.extensions.context.api;
using net.fendenor.ginrummy.signals;


using net.fendenor.ginrummy.util;

using Wellezo.GinRummyPlus.Analytics;
using Wellezo.Dravalin.Services.Track;

namespace net.fendenor.ginrummy {
    public class DailyBonusPopup : Popup{

        /// <summary>
        /// Label for the collect button when it is the only option; the ad-free branch of SetPopup
        /// uses it.
        /// </summary>
        const string Collect = "COLLECT";
        const string CollectOnly = "COLLECT ONLY";
        const string PercentFormat = "{0}% MORE";
        /// <summary>
        /// Filled with the ad bonus percent from SetPopup, for example 10 gives "...GET 10%
        /// MORE...".
        /// </summary>
        const string BubbleText = "WATCH A VIDEO\nTO GET {0}% MORE\nDAILY BONUS";

        [Inject] public RewardedAdManager rewardedAdManager         {get;set;}
        [Inject] public RewardedAdClosedSignal RewardedAdClosedSignal        {get;set;}
        [Inject] public RewardedAdCompletedSignal RewardedAdCompletedSignal        {get;set;}
        [Inject] public INotificationManager notificationManager       {get;set;}
        [Inject] public UpdateProfileViewSignal updateProfileViewSignal         { get; set; }
        [Inject] public AddVideoRewardOfferSignal addVideoRewardOfferSignal        {get;set;}
        [Inject] public DailyBonusDismissedWithoutAdSignal DailyBonusDismissedWithoutAdSignal       {get;set;}

        [Inject] public UserModel userModel                                    {get;set;}
        [Inject] public IZTrackManager zTrackManager                  {get;set;}
        [Inject] public ZTrackHelper zTrackHelper                  {get;set;}

        [SerializeField] DayBonus dayBonus1;
        [SerializeField] DayBonus dayBonus2;
        [SerializeField] DayBonus dayBonus3;
        [SerializeField] DayBonus dayBonus4;
        [SerializeField] DayBonus dayBonus5;
        [SerializeField] DayBonus dayBonus6;
        [SerializeField] DayBonus dayBonus7;

        [SerializeField] BonusPart dailyBonusPart;

        [SerializeField] BonusPart levelBonusPart;
        [SerializeField] BonusPart friendBonusPart;

        [SerializeField] TextMeshProUGUI headerText;
        [SerializeField] TextMeshProUGUI totalBonusHeaderText;
        [SerializeField] TextMeshProUGUI collectButtonText;
        [SerializeField] TextMeshProUGUI collectAndShareButtonText;
        [SerializeField] TextMeshProUGUI collectAndShareBubbleText;
        [SerializeField] TextMeshProUGUI doubleBonusCollectButtonText;
        [SerializeField] TextMeshProUGUI doubleBonusDurationText;
        [SerializeField] TextMeshProUGUI collectButtonInfoText;

        [SerializeField] Button collectButton;
        [SerializeField] Button collectAndShareButton;
        [SerializeField] Button doubleBonusCollectButton;

        [SerializeField] GameObject bottomPocket;

        [SerializeField] GameObject doubleBonusComponents;

        [SerializeField] FlyerController flyingCoinsController;

        /// <summary>
        /// Holds the seven DayBonus slots in day order, so index i is day i+1 in SetCurrentDay.
        /// </summary>
        List<DayBonus> dayBonusList;

        /// <summary>
        /// Set only when a "TOMORROW" slot exists; DeactivateAnimation stops this endless rotation.
        /// </summary>
        IEnumerator shiningAnimation;

        /// <summary>
        /// Base payout from SetPopup, credited when no rewarded ad completes.
        /// </summary>
        uint totalBonus;
        /// <summary>
        /// Nonzero switches the popup to the double-bonus layout in SetPopup and ActivateAnimation.
        /// </summary>
        uint extraBonus;
        bool rewardedAdEnabled;

        /// <summary>
        /// Total payout after a completed ad. For example, a total of 1000 at 10 percent gives
        /// 1100, and the difference of 100 is the ad reward passed to ShowAd and the tracking
        /// events.
        /// </summary>
        long bonusWithAd;

        /// <summary>
        /// Looping pulse on the ad button; it is killed before a new one starts and when the popup
        /// closes.
        /// </summary>
        DG.Tweening.Sequence watchButtonHeartbeat;

        protected override void Awake() {
            base.Awake();
            // Both buttons start at zero scale, so the OpeningAnimation calls in ActivateAnimation
            // can grow them in.
            collectButton.transform.localScale = Vector3.zero;
            collectAndShareButton.transform.localScale = Vector3.zero;
            dayBonusList = new List<DayBonus>() { dayBonus1, dayBonus2,
                                       dayBonus3, dayBonus4,
                                       dayBonus5, dayBonus6,
                                       dayBonus7 };
        }

        /// <summary>
        /// Plays its steps one after another. The base popup opens first, then the three amounts
        /// pop in and the visible buttons grow. The double-bonus counter is started without
        /// waiting.
        /// </summary>
        protected override IEnumerator ActivateAnimation() {
            yield return StartCoroutine(base.ActivateAnimation());

            yield return StartCoroutine(TextAnimation(dailyBonusPart));
            yield return StartCoroutine(TextAnimation(levelBonusPart));
            yield return StartCoroutine(TextAnimation(friendBonusPart));

            if (collectButton.gameObject.activeSelf) {
                yield return StartCoroutine(OpeningAnimation(collectButton.gameObject, componentOpeningTime, 0f, 1f));
            }

            if (collectAndShareButton.gameObject.activeSelf) {
                yield return StartCoroutine(OpeningAnimation(collectAndShareButton.gameObject, componentOpeningTime, 0f, 1f));
                // Pulse and "see" tracking happen only when the ad button is actually shown.
                WatchButtonHeartbeat();
                SendAdPerformanceEvent("see");
            }

            if (extraBonus > 0) {
                doubleBonusComponents.SetActive(true);
                // Passes half of totalBonus as the count's starting value.
                // DoubleBonusCountAnimation counts up to twice that value.
                StartCoroutine (DoubleBonusCountAnimation (totalBonus / 2));
            }
        }

        /// <summary>
        /// Stops the endless pulse and rotation first, because those loops would otherwise keep
        /// running. Then it shrinks the visible buttons and runs the base close.
        /// </summary>
        protected override IEnumerator DeactivateAnimation() {
            if (watchButtonHeartbeat != null) {
                watchButtonHeartbeat.Kill ();
                // Killing the pulse mid-cycle leaves a scale between 1 and 1.05, so the scale is
                // reset to 1 before the closing animation.
                collectAndShareButton.transform.localScale = new Vector3(1f, 1f, 1f);
            }

            if (shiningAnimation != null) {
                StopCoroutine(shiningAnimation);
                shiningAnimation = null;
            }

            if (collectButton.gameObject.activeSelf) {
                yield return StartCoroutine(ClosingAnimation(collectButton.gameObject, componentClosingTime, 0f, 1f));
            }

            if (collectAndShareButton.gameObject.activeSelf) {
                yield return StartCoroutine(ClosingAnimation(collectAndShareButton.gameObject, componentOpeningTime, 0f, 1f));
            }

            if(doubleBonusCollectButton.gameObject.activeSelf) {
                yield return StartCoroutine(ClosingAnimation(doubleBonusCollectButton.gameObject, componentClosingTime, 0f, 1f));
            }

            yield return StartCoroutine(base.DeactivateAnimation());
        }
        
        /// <summary>
        /// Fills every text from the server data and picks one of three layouts: double bonus,
        /// collect with ad option, or collect only. The ad option needs ad data with show set and
        /// ads enabled globally.
        /// </summary>
        public void SetPopup(DailyBonusData dailyBonusData, VideoAdDailyBonus rewardedAdData, string userName){
            DailyBonus dailyBonus = dailyBonusData.data;
            rewardedAdEnabled = rewardedAdData != null && rewardedAdData.show && RewardedAdManager.IsAdEnabled;

            dailyBonusPart.SetPart("DAILY\nBONUS" , dailyBonus.sequence_bonus + "", "Play & win\neveryday");

            // Shows level times per-level bonus, for example level 5 with a level bonus of 500
            // gives "(5x100)" through integer division. Level 0 yields an empty string, which
            // avoids dividing by zero.
            string levelInfo = dailyBonus.user_level == 0 ? string.Empty : ("(" + dailyBonus.user_level + "x" + (dailyBonus.level_bonus / dailyBonus.user_level) + ")");
            levelBonusPart.SetPart("LEVEL\nBONUS", dailyBonus.level_bonus + "", levelInfo);

            // Same pattern for friends: 4 friends and a bonus of 200 gives "(4x50)". Zero friends
            // gives an empty string.
            string friendInfo = dailyBonus.friend_count == 0 ? string.Empty : ("(" + dailyBonus.friend_count + "x" + (dailyBonus.friend_count_bonus / dailyBonus.friend_count) + ")");
            friendBonusPart.SetPart("FRIEND\nBONUS", dailyBonus.friend_count_bonus + "", friendInfo);

            SetCurrentDay(dailyBonus.sequence);

            headerText.text = string.Format("{0} {1},","HELLO",userName);
            totalBonusHeaderText.text = "Daily total bonus";
            collectButtonText.text = dailyBonus.total_bonus.ToString();

            // Falls back to 10 percent when no ad data is given. Integer math truncates, so 999 at
            // 10 percent gives 1098.
            int percent = rewardedAdData != null ? rewardedAdData.bonus_percent : 10;
            bonusWithAd = ((long)dailyBonus.total_bonus * (100 + percent)) / 100;
            collectAndShareButtonText.text = string.Format(PercentFormat, percent);
            collectAndShareBubbleText.text = string.Format(BubbleText, percent);

            collectButton.interactable = true;
            collectAndShareButton.interactable = true;
            doubleBonusCollectButton.interactable = true;

            totalBonus = dailyBonus.total_bonus;
            extraBonus = dailyBonus.extra_bonus;

            // Double-bonus layout: both normal buttons are hidden and only the double-bonus button
            // and its remaining-days text stay visible.
            if (dailyBonus.extra_bonus > 0) {
                collectAndShareButton.gameObject.SetActive (false);
                collectButton.gameObject.SetActive (false);
                doubleBonusCollectButtonText.text = dailyBonus.extra_bonus.ToString();
                doubleBonusDurationText.text = string.Format ("{0}\n{1}", dailyBonus.DoubleBonusRemainingDays.ToString (), "DAYS\nLEFT");
            } else if (rewardedAdEnabled) {
                doubleBonusComponents.SetActive(false);
                collectAndShareButton.gameObject.SetActive(true);

                bottomPocket.SetActive(true);
                collectButtonInfoText.text = CollectOnly;
            } else {
                doubleBonusComponents.SetActive(false);
                collectAndShareButton.gameObject.SetActive(false);

                bottomPocket.SetActive(false);

                // These offsets are added to the current positions and sizes, moving the header
                // and collect button down and making the button taller.
                totalBonusHeaderText.transform.localPosition += new Vector3(0, -23f, 0);
                collectButton.transform.localPosition += new Vector3(0, -40f, 0);
                collectButton.image.rectTransform.sizeDelta += new Vector2(0, 10f);
                collectButtonInfoText.text = Collect;
            }
        }

        /// <summary>
        /// Turns off both buttons first, so a second tap cannot start another payout. The
        /// dismissed-without-ad signal fires only when the ad option was actually offered.
        /// </summary>
        public void CollectButtonPressed() {
            collectButton.interactable = false;
            collectAndShareButton.interactable = false;

            if (rewardedAdEnabled) {
                DailyBonusDismissedWithoutAdSignal.Dispatch();
            }

            DismissWithCoinAnimation(false);
        }

        public void CollectAndShareButtonPressed() {
            collectButton.interactable = false;
            collectAndShareButton.interactable = false;

            // One id ties together the click, loaded or not-loaded monetization events, and the ad
            // request.
            var adId = System.Guid.NewGuid().ToString();

            SendAdMonetizationEvent("click", adId);
            SendAdPerformanceEvent("click");

            if (rewardedAdManager.IsLoaded("daily_bonus")) {
                SendAdMonetizationEvent("ad_loaded", adId);

                // The popup stays open while the ad plays. The completed or closed handler below
                // then dismisses it with the matching amount.
                RewardedAdCompletedSignal.AddListener(OnRewardedAdCompleted);
                RewardedAdClosedSignal.AddListener(OnRewardedAdClosed);

                RewardedAdManager.ShowRequest showRequest = new RewardedAdManager.ShowRequest {
                    serviceEndPoint = "daily_bonus",
                    placement = "daily_bonus",
                    reward = bonusWithAd - totalBonus,
                    adId = adId,
                    adType = "rewarded"
                };

                rewardedAdManager.ShowAd(showRequest);
            } else {
                // No ad is available: the user is told, a video offer is queued and the base
                // amount is paid out.
                SendAdMonetizationEvent("ad_not_loaded", adId);

                notificationManager.ShowNotification("Sorry... There are no videos available at the moment.\nPlease check your inbox later...", Notification.defaultTimeout, Notification.NotificationId.NoRewardedAd);
                addVideoRewardOfferSignal.Dispatch();

                DismissWithCoinAnimation(false);
            }
        }

        /// <summary>
        /// Pays the double-bonus layout's payout, which is totalBonus, with no ad involved.
        /// </summary>
        public void DoubleBonusCollectButtonPressed() {
            doubleBonusCollectButton.interactable = false;
            DismissWithCoinAnimation(false);
        }

        void SendAdMonetizationEvent(string state, string adId) {
            var taxonomy = new Taxonomy("rewarded",
                             state,
                             "daily_bonus",
                             "unity_ads",
                             zTrackHelper.GetUserChipGemLevel());
            
            // The value is the extra ad reward cast to int, the same difference sent with the ad
            // request.
            zTrackManager.SendAdMonetizationEvent((int)(bonusWithAd - totalBonus), taxonomy, adId);
        }

        void SendAdPerformanceEvent(string state) {
            string reward = zTrackHelper.GetAdReward(bonusWithAd - totalBonus, "coin");

            Taxonomy taxonomy = new Taxonomy("rewarded",
                                             "daily_bonus",
                                             "first",
                                             state,
                                             zTrackHelper.GetUserChipGemLevel());

            zTrackManager.SendAdPerformanceEvent(taxonomy, reward);
        }

        /// <summary>
        /// Starts the coin effect at once. The profile update and dismissal come later through
        /// LateDismiss.
        /// </summary>
        void DismissWithCoinAnimation (bool didCompleteRewarded) {
            AnimateFlyingCoins ();
            StartCoroutine (LateDismiss (didCompleteRewarded));
        }

        protected override void OnDismiss() {
            audioManager.PlaySfx("Daily bonus", true);
        }

        /// <summary>
        /// Moves the coin effect onto the tagged top canvas, keeping its local layout, so it can
        /// outlive the popup. It destroys itself when it finishes. Nothing happens if the canvas or
        /// the controller is missing.
        /// </summary>
        void AnimateFlyingCoins () {
            GameObject topCanvasGameObject = GameObject.FindWithTag ("TopCanvas");
            if (topCanvasGameObject == null || flyingCoinsController == null) {
                return;
            }

            flyingCoinsController.transform.SetParent (topCanvasGameObject.transform, false);
            flyingCoinsController.OnFinish += () => {
                if (flyingCoinsController != null) {
                    Destroy (flyingCoinsController.gameObject);
                }
            };

            flyingCoinsController.StartAnimation ();
        }

        /// <summary>
        /// The 0.25 second wait lets the coins start before the profile updates. A completed ad
        /// credits bonusWithAd; every other path credits totalBonus.
        /// </summary>
        IEnumerator LateDismiss (bool didCompleteRewarded) {
            yield return new WaitForSeconds (0.25f);

            uint amount = totalBonus;
            if (didCompleteRewarded) {
                amount = (uint)bonusWithAd;
            }

            updateProfileViewSignal.Dispatch ((long)amount, true);

            Dismiss ();
        }

        /// <summary>
        /// Example with sequence 3: days 1-3 get a check, day 4 shows "TOMORROW" with a rotating
        /// shine, and days 5-7 are passive. With sequence 9, all seven days are checked and day 7
        /// reads "DAY 7+". With sequence 7 there is no tomorrow slot, and with 0 day 1 is tomorrow.
        /// </summary>
        void SetCurrentDay(int sequence){
            int listSize = dayBonusList.Count;
            for(int i=0;i<listSize;i++){
                DayBonus dayBonus = dayBonusList[i];
                int day = i+1;
                if(day <= sequence){
                    dayBonus.SetActive();
                    if(day == 7 && day<sequence){
                        dayBonus.dayText.text = "DAY " + day + "+";
                        dayBonus.amountText.text = day + "+";
                    }else{
                        dayBonus.dayText.text = "DAY " + day;
                        dayBonus.amountText.text = day + "";
                    }
                }else if(day == sequence+1){
                    dayBonus.SetCurrent();
                    dayBonus.dayText.text = "TOMORROW";
                    shiningAnimation = ShiningAnimation(dayBonus.bonusShining);
                    StartCoroutine(shiningAnimation);
                }else{
                    dayBonus.SetPassive();
                    dayBonus.dayText.text = "DAY " + day;
                }
            }
        }

        /// <summary>
        /// Over 0.3 seconds the amount shrinks from 2.5x to 1x while its alpha rises from 0 to 1.
        /// This reverses the hidden state that BonusPart.SetPart leaves.
        /// </summary>
        IEnumerator TextAnimation(BonusPart part){
            float currentDuration = 0f;
            float duration = 0.3f;
            Transform textTransform = part.amountText.transform;
            
            audioManager.PlaySfx("Daily bonus text appear", true);
            
            while(currentDuration<=duration){
                float ratio = currentDuration / duration;
                float scaleRatio = Mathf.Lerp(2.5f, 1f, ratio);
                textTransform.localScale = new Vector3(scaleRatio, scaleRatio, scaleRatio);
                part.amountText.color = part.amountText.color.GetColorWithAlpha(ratio);
                currentDuration += Time.deltaTime;
                yield return null;
            }
            // The loop exits on a frame boundary, so scale and alpha are snapped to their exact
            // final values.
            textTransform.localScale = Vector3.one;
            part.amountText.color = part.amountText.color.GetColorWithAlpha(1f);
        }

        /// <summary>
        /// Rotates the shine at 45 degrees per second without end; only StopCoroutine ends it.
        /// </summary>
        IEnumerator ShiningAnimation(Image shining){
            var shiningT = shining.transform;
            while(true){
                shiningT.Rotate(new Vector3(0f, 0f,45*Time.deltaTime));
                yield return null;
            }
        }

        /// <summary>
        /// After a 1.1 second delay, counts the label from extraAmount up to twice that in 40 steps
        /// of 0.025 seconds. For example, 1000 shows 1025, 1050 and so on, then ends at 2000.
        /// </summary>
        IEnumerator DoubleBonusCountAnimation (uint extraAmount) {
            yield return new WaitForSeconds (1.1f);

            var cycleCount = 40f;
            var animationDuration = 1f;

            var currentDuration = 0f;
            var cycleDuration = animationDuration / cycleCount;

            var waitForSeconds = new WaitForSeconds (cycleDuration);

            while (currentDuration < animationDuration) {
                currentDuration += cycleDuration;

                float rate = Mathf.Clamp (currentDuration / animationDuration, 0f, 1f);

                int amount = (int)(extraAmount + (extraAmount * rate));
                doubleBonusCollectButtonText.text = amount.ToString();

                yield return waitForSeconds;
            }

            // Floating-point accumulation can end the loop one step early or late, so the exact
            // final value is written here.
            doubleBonusCollectButtonText.text = (extraAmount * 2).ToString();
        }

        /// <summary>
        /// Removes the ad listeners that CollectAndShareButtonPressed added.
        /// </summary>
        protected override void OnDestroy () {
            RewardedAdCompletedSignal.RemoveListener(OnRewardedAdCompleted);
            RewardedAdClosedSignal.RemoveListener(OnRewardedAdClosed);

            base.OnDestroy ();
        }

        void OnRewardedAdCompleted(string triggeredBy) {
            // Ignores ad results raised for other placements.
            if (!triggeredBy.Equals("daily_bonus")) {
                return;
            }

            // A finished ad pays bonusWithAd.
            DismissWithCoinAnimation(true);
        }

        void OnRewardedAdClosed(string triggeredBy) {
            if (!triggeredBy.Equals("daily_bonus")) {
                return;
            }

            // An ad closed before it completes pays only totalBonus.
            DismissWithCoinAnimation(false);
        }

        /// <summary>
        /// Grows the ad button to 1.05x and back every 0.5 seconds, looping forever until Kill.
        /// </summary>
        void WatchButtonHeartbeat() {
            if (watchButtonHeartbeat != null) {
                watchButtonHeartbeat.Kill ();
            }

            watchButtonHeartbeat = DG.Tweening.DOTween.Sequence()
                .Append(collectAndShareButton.transform.DOScale(new Vector3(1.05f, 1.05f, 1.05f), 0.5f))
                .SetLoops(-1, DG.Tweening.LoopType.Yoyo);
        }

        [System.Serializable]
        public class DayBonus{
            public TextMeshProUGUI dayText;
            public Image dayBg;
            public Image dayActiveBg;
            public Image dayGlow;
            public Image bonusBg;
            public Image bonusActiveBg;
            public Image bonusGlow;
            public Image bonusCoin;
            public Image bonusShining;
            public Image bonusCheck;
            public TextMeshProUGUI amountText;

            /// <summary>
            /// Claimed day: active backgrounds and the check mark, with no coin, glow or shine.
            /// </summary>
            public void SetActive(){
                dayBg.gameObject.SetActive(false);
                dayActiveBg.gameObject.SetActive(true);
                dayGlow.gameObject.SetActive(false);
                bonusBg.gameObject.SetActive(false);
                bonusActiveBg.gameObject.SetActive(true);
                bonusGlow.gameObject.SetActive(false);
                bonusCoin.gameObject.SetActive(false);
                bonusShining.gameObject.SetActive(false);
                bonusCheck.gameObject.SetActive(true);
            }
            /// <summary>
            /// Next day to claim: glow, coin and shine are on, and the check is off.
            /// </summary>
            public void SetCurrent(){
                dayBg.gameObject.SetActive(true);
                dayActiveBg.gameObject.SetActive(false);
                dayGlow.gameObject.SetActive(true);
                bonusBg.gameObject.SetActive(true);
                bonusActiveBg.gameObject.SetActive(false);
                bonusGlow.gameObject.SetActive(true);
                bonusCoin.gameObject.SetActive(true);
                bonusShining.gameObject.SetActive(true);
                bonusCheck.gameObject.SetActive(false);
            }
            /// <summary>
            /// Future day: plain backgrounds with a coin only.
            /// </summary>
            public void SetPassive(){
                dayBg.gameObject.SetActive(true);
                dayActiveBg.gameObject.SetActive(false);
                dayGlow.gameObject.SetActive(false);
                bonusBg.gameObject.SetActive(true);
                bonusActiveBg.gameObject.SetActive(false);
                bonusGlow.gameObject.SetActive(false);
                bonusCoin.gameObject.SetActive(true);
                bonusShining.gameObject.SetActive(false);
                bonusCheck.gameObject.SetActive(false);
            }
        }

        [System.Serializable]
        public class BonusPart{
            public TextMeshProUGUI headerText;
            public TextMeshProUGUI amountText;
            public TextMeshProUGUI infoText;

            public void SetPart(string header, string amount, string info){
                headerText.text = header;
                amountText.text = amount;
                infoText.text = info;
                // Hides the amount, scaled to zero and fully transparent, so that TextAnimation
                // can reveal it.
                amountText.gameObject.transform.localScale = Vector3.zero;
                amountText.color = amountText.color.GetColorWithAlpha(0f);
            }
        }
    }
}
