/*
 * Offers the player a rewarded video for extra coins, worth a percentage of the last daily bonus,
 * after that bonus is collected. The opening animation grows the No and Yes buttons from zero
 * scale, then computes the bonus and sends a "see" performance event. Yes shows the "daily_bonus"
 * ad if one is loaded and waits on the completed or closed signal before dismissing. If no ad is
 * loaded, Yes shows a notice and dispatches AddVideoRewardOfferSignal instead. No can store a "do
 * not ask again" flag in PlayerPrefs, which the static AdInsistDontAskAgainChecked reads back.
 */
using strange.extensions.signal.impl;
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using net.fendenor.ginrummy.signals;
using Wellezo.GinRummyPlus.Analytics;
using Wellezo.Dravalin.Services.Track;

namespace net.fendenor.ginrummy {
	public class AdInsistPopup : Popup {
		/* Serialized Variables */
		[SerializeField] private Image checkImage;
		[SerializeField] private Button yesButton;
		[SerializeField] private Button noButton;
		[SerializeField] private RewardedAdWatchButton rewardedAdWatchButton;
		public FlyerController flyingCoinsController;
		
		/* Private Variables */
		/// <summary> This boolean is about whether the "Do not ask again" state is checked or not. </summary>
		private bool stateChecked;
		/// <summary>
		/// Coin reward shown on the watch button and used for the ad request, the analytics events
		/// and the profile update. It stays 0 until both button animations in ActivateAnimation
		/// have finished.
		/// </summary>
		private long bonusAmount;
		/// <summary>
		/// PlayerPrefs key shared by NoButtonPressed and AdInsistDontAskAgainChecked; changing it
		/// makes any flag already stored under the old key unreadable.
		/// </summary>
		private const string adInsistDontAskAgainPlayerPrefsKey = "adInsistDontAskAgainPlayerPrefsKey";
		
		/* Public Properties */
		[Inject]
		public RewardedAdManager RewardedAdManager { get; set; }
		[Inject]
		public RewardedAdClosedSignal RewardedAdClosedSignal { get; set; }
		[Inject]
		public RewardedAdCompletedSignal RewardedAdCompletedSignal { get; set; }
		[Inject]
		public INotificationManager NotificationManager { get; set; }
		[Inject]
		public AddVideoRewardOfferSignal AddVideoRewardOfferSignal { get; set; }
		[Inject]
		public UpdateProfileViewSignal UpdateProfileViewSignal { get; set; }
		[Inject]
		public AppModel AppModel { get; set; }
		[Inject]
		public UserModel UserModel { get; set; }
		[Inject]
		public VideoAdModel videoAdModel { get; set; }
		[Inject]
		public IZTrackManager zTrackManager { get; set; }
		[Inject]
		public ZTrackHelper zTrackHelper { get; set; }
		
		/* Lifecycle Methods */
		protected override void Awake() {
			base.Awake();
			// Both buttons start invisible at zero scale and only appear when ActivateAnimation
			// grows them.
			this.noButton.transform.localScale = Vector3.zero;
			this.yesButton.transform.localScale = Vector3.zero;
		}

		protected override IEnumerator ActivateAnimation() {
			// The base popup animation is started but not waited on, so it runs alongside the
			// button animations. No grows first, after componentDelayTime, and Yes follows once No
			// has finished.
			StartCoroutine(base.ActivateAnimation());
			yield return StartCoroutine(this.OpeningAnimation(animObject: this.noButton.gameObject, duration: this.componentOpeningTime, delay: this.componentDelayTime, screenScaleRatio: 1.0f));
			yield return StartCoroutine(this.OpeningAnimation(animObject: this.yesButton.gameObject, duration: this.componentOpeningTime, screenScaleRatio: 1.0f));
			this.rewardedAdWatchButton.StartHeartbeat();
			// Falls back to 10 percent when the model has no data or no daily_bonus section.
			var bonusPercent = videoAdModel.data != null && videoAdModel.data.daily_bonus != null ? videoAdModel.data.daily_bonus.bonus_percent : 10;
			// The cast makes the product long, and the result is truncated by integer division.
			// For example, a last bonus of 1234 at 10 percent gives 12340 / 100 = 123.
			this.bonusAmount = (long)this.AppModel.lastConsumedTotalDailyBonus * bonusPercent / 100;
			this.rewardedAdWatchButton.SetAmount(amount: this.bonusAmount, isGem: false);
			this.SendAdPerformanceEvent("see");

		}

		protected override IEnumerator DeactivateAnimation() {
			// Closing runs in reverse order: Yes shrinks, then No, and the base popup animation
			// runs last.
			this.rewardedAdWatchButton.StopHeartbeat();
			yield return StartCoroutine(this.ClosingAnimation(animObject: this.yesButton.gameObject, duration: this.componentClosingTime));
			yield return StartCoroutine(this.ClosingAnimation(animObject: this.noButton.gameObject, duration: this.componentClosingTime));
			yield return StartCoroutine(base.DeactivateAnimation());
		}

		protected override void OnDestroy() {
			// These listeners are added only in YesButtonPressed when an ad is shown. Removing
			// them here stops the signals from calling back into a destroyed popup.
			this.RewardedAdCompletedSignal.RemoveListener(listener: this.OnRewardedAdCompleted);
			this.RewardedAdClosedSignal.RemoveListener(listener: this.OnRewardedAdClosed);
			base.OnDestroy();
		}
		
		/* Methods */
		/// <summary>
		/// This method checks if player had checked "Don't ask again" option.
		/// </summary>
		/// <returns> True, if player had checked "Don't ask again" option. Otherwise returns false. </returns>
		public static bool AdInsistDontAskAgainChecked() {
			// A missing key reads as 0, and any stored value other than 1 counts as unchecked.
			return PlayerPrefs.GetInt(key: AdInsistPopup.adInsistDontAskAgainPlayerPrefsKey, defaultValue: 0) == 1;
		}

		public void OnStateButtonPressed() {
			this.stateChecked = !this.stateChecked;
			this.checkImage.enabled = this.stateChecked;
		}

		public void NoButtonPressed() {
			// The flag is written only when the player declines; closing the popup any other way
			// does not store the checkbox state.
			if (this.stateChecked) {
				PlayerPrefs.SetInt(key: AdInsistPopup.adInsistDontAskAgainPlayerPrefsKey, value: 1);
			}
			Dismiss();
		}

		public void YesButtonPressed() {
			// Disable Yes and No buttons until the ad request is resolved
			this.noButton.interactable = false;
			this.yesButton.interactable = false;
			
			// Generate an adId to be used for all subsequent Ad related events
			var adId = System.Guid.NewGuid().ToString();
			
			// Send ad monetization and performance events indicating player clicked on Yes button
			this.SendAdMonetizationEvent("click", adId);
			this.SendAdPerformanceEvent("click");
			
			// The same "daily_bonus" placement is checked here and requested in ShowRequest below.
			if (this.RewardedAdManager.IsLoaded(placement: "daily_bonus")) {
				/* If an ad is available: */ 
				this.SendAdMonetizationEvent("ad_loaded", adId);
				
				// Wait for the rewardedad to either complete or to get closed without completing
				this.RewardedAdCompletedSignal.AddListener(listener: this.OnRewardedAdCompleted);
				this.RewardedAdClosedSignal.AddListener(listener: this.OnRewardedAdClosed);
				// The request carries the adId already sent with the click event, so all events
				// for this view share one id.
				var request = new RewardedAdManager.ShowRequest{
					serviceEndPoint = "daily_bonus",
					placement = "daily_bonus",
					reward = this.bonusAmount,
					adId = adId,
					adType = "rewarded"
				};
				this.RewardedAdManager.ShowAd(request: request);
			} else {
				// With no ad available, the buttons stay disabled and the popup closes right after
				// the notice.
				this.SendAdMonetizationEvent("ad_not_loaded", adId);
				/* If an ad is NOT available: */
				this.NotificationManager.ShowNotification(message: "Sorry... There are no videos available at the moment.\nPlease check your inbox later...", timeout: 5,
											id: Notification.NotificationId.NoRewardedAd);
				this.AddVideoRewardOfferSignal.Dispatch();
				Dismiss();
			}
		}

		private void SendAdMonetizationEvent(string state, string adId) {
			var taxonomy = new Taxonomy("rewarded", state, "daily_bonus", "unity_ads", this.zTrackHelper.GetUserChipGemLevel());
			// The coin amount is cast to int for the monetization event.
			this.zTrackManager.SendAdMonetizationEvent((int) bonusAmount, taxonomy, adId);
		}

		private void SendAdPerformanceEvent(string state) {
			var adReward = this.zTrackHelper.GetAdReward(this.bonusAmount, "coin");
			var taxonomy = new Taxonomy("rewarded", "daily_bonus", "second_pop_up", state, this.zTrackHelper.GetUserChipGemLevel());
			this.zTrackManager.SendAdPerformanceEvent(taxonomy, adReward);
		}
		
		private void OnRewardedAdCompleted(string triggeredBy)
		{
			// On completion, coins fly first, and LateDismiss credits the profile view and closes
			// the popup 0.25 s later.
			AnimateFlyingCoins();
			StartCoroutine(LateDismiss());
		}

		private void OnRewardedAdClosed(string triggeredBy)
		{
			// Closing the ad without completing it dismisses the popup with no reward animation or
			// profile update.
			Dismiss();
		}
		
		private void AnimateFlyingCoins()
		{
			var topCanvas = GameObject.FindWithTag("TopCanvas");

			// If the tagged canvas or the coins controller is missing, the animation is skipped,
			// but LateDismiss still runs.
			if (topCanvas == null || flyingCoinsController == null)
				return;
			
			// Reparenting to the top canvas takes the coins out of this popup's hierarchy, so
			// dismissing the popup does not carry them away. The coins destroy their own
			// GameObject when OnFinish fires.
			flyingCoinsController.transform.SetParent(topCanvas.transform, false);
			flyingCoinsController.OnFinish += () => 
			{ 
				if (flyingCoinsController != null)
					Destroy(flyingCoinsController.gameObject); 
			};
			flyingCoinsController.StartAnimation();
		}

		private IEnumerator LateDismiss()
		{
			// The dismiss is delayed briefly after the coin animation starts; the profile view
			// then receives the bonus amount with true.
			yield return new WaitForSeconds(0.25f);
			this.UpdateProfileViewSignal.Dispatch(arg1: bonusAmount, arg2:true);
			Dismiss();
		}
	}
}
