/*
 * Gives the player a timed choice to pay coins or gems for one or three lives and keep playing a
 * tournament. SetPricePackage fills the price and artwork. OnActivate starts the countdown from
 * timeoutSeconds, and OnCountdown keeps the text and progress bar in step with it. Yes either
 * sends a TournamentContinueRequest or, when the balance is short, opens the store and writes the
 * choice into the static OnGoingProcessToBuyHeartData. No, the back button and the timeout all
 * take one path: they offer a rewarded-ad popup when allowed, and otherwise end the run.
 */
using net.fendenor.ginrummy.billing;
using net.fendenor.ginrummy.commands;
using net.fendenor.ginrummy.signals;
using net.fendenor.ginrummy.tournament;
using net.fendenor.ginrummy.util;
using net.fendenor.gaminglib.network;
using net.fendenor.gaminglib.util;
using strange.extensions.signal.impl;
using System;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Wellezo.GinRummyPlus.Analytics;

namespace net.fendenor.ginrummy {
	public class BuyLifeToContinueTournamentPopup : Popup {
		/// <summary>
		/// Reference duration for the progress bar. After Yes with enough balance, or after No,
		/// timeoutSeconds is reset to this value.
		/// </summary>
		[HideInInspector]
		public float timeoutDefaultSeconds = 60f;

		[SerializeField] private RectTransform timerFrontRectTransform;
		[SerializeField] private TextMeshProUGUI remainingTimeText;
		[SerializeField] public float timeoutSeconds;

		[SerializeField] private TextMeshProUGUI purchaseAmountText;

		[SerializeField] private TextMeshProUGUI inlineText;
		[SerializeField] private Image inlineIcon;
		[SerializeField] private Sprite oneLifeIcon;
		[SerializeField] private Sprite threeLivesIcon;

		/// <summary>
		/// Width of the timer bar when the remaining time equals timeoutDefaultSeconds.
		/// </summary>
		private float timerFrontDefaultWidth = 620;
		private float remainingTime;
		/// <summary>
		/// Both fields are set only by SetPricePackage, which must run before YesButtonPressed
		/// reads them.
		/// </summary>
		private Util.PricePackage pricePackage;
		private int livesAmount;

		[Inject]
		public UserModel UserModel { get; set; }
		[Inject]
		public TournamentWillNotContinueSignal TournamentWillNotContinueSignal { get; set; }

		[Inject]
		public INetworkService NetworkService { get; set; }

		[Inject]
		public TournamentBuyLivesWaitForAnimationSignal TournamentBuyLivesWaitForAnimationSignal { get; set; }

		[Inject]
		public TournamentBuyLivesPopupLifetimeSignal TournamentBuyLivesPopupLifetimeSignal { get; set; }

		[Inject]
		public TournamentAnalytics TournamentAnalytics {
			get;
			set;
		}

		protected override void OnActivate() {
			base.OnActivate();
			// The base countdown takes its length from timeoutSeconds, and the text and bar are
			// drawn once before the first OnCountdown tick.
			this.timeout = this.timeoutSeconds;
			SetFormattedSeconds(seconds: this.timeoutSeconds);
			SetTimerFrontWidth(seconds: this.timeoutSeconds);
			StartTimeout();
			ProfileView.ShowAlwaysOnProfileView();
			// True is paired with the false sent from Dismiss, marking the span while this popup
			// is open.
			this.TournamentBuyLivesPopupLifetimeSignal.Dispatch(arg1: true);
		}

		/// <summary>
		/// Declared with new, not override, so only calls made through this type hide the profile
		/// view and send the false lifetime signal. A call through a Popup reference runs
		/// base.Dismiss alone.
		/// </summary>
		public new void Dismiss() {
			ProfileView.HideAlwaysOnProfileView();
			this.TournamentBuyLivesPopupLifetimeSignal.Dispatch(arg1: false);
			base.Dismiss();
		}

		public void YesButtonPressed() {
			long balance;
			bool isGem;
			string type;
			// Coin packages are charged against chips; any other package type is charged against
			// gems.
			if (this.pricePackage.type == Util.PricePackageType.PricePackageCoins) {
				balance = this.UserModel.user.chips;
				isGem = false;
				type = "Chip";
			} else {
				balance = this.UserModel.user.gems;
				isGem = true;
				type = "Gem";
			}
			
			// The balance check is local. If it passes, the continue request goes to the server
			// and the shared buy data is cleared, since the purchase flow is finished.
			if (balance >= this.pricePackage.amount) {
				this.TournamentBuyLivesWaitForAnimationSignal.Dispatch();
				TournamentContinueRequest request = new TournamentContinueRequest(lives: this.livesAmount);
				NetworkService.Send(request: request);
				TournamentBuyLivesOnGoingCommand.OnGoingProcessToBuyHeartData = null;
				this.timeoutSeconds = this.timeoutDefaultSeconds;
			} else {
				// If the balance is short, the store opens on the matching currency. The lives
				// choice, remaining seconds and price are kept in the shared buy data, so the
				// purchase can be picked up again after the store.
				BuyCoinsView.PresentBuyCoinsView(trigger: "TournamentPopupSingleChoice", didOpenForBuyGem: isGem);
				TournamentBuyLivesOnGoingCommand.OnGoingProcessToBuyHeartData.buyThreeLives = this.livesAmount == 3;
				TournamentBuyLivesOnGoingCommand.OnGoingProcessToBuyHeartData.remainingSeconds = this.remainingTime;
				TournamentBuyLivesOnGoingCommand.OnGoingProcessToBuyHeartData.pricePackage = this.pricePackage;
				this.UserModel.purchaseModel = new PurchaseModel(trigger: "tournament_lobby", purpose: "retry", reason: "not_enough");
			}
			this.TournamentAnalytics.SendLivesPurchaseButtonEvent(price: this.pricePackage.amount, currency: type, count: this.livesAmount);
			Dismiss();
		}

		public void NoButtonPressed() {
			// The rewarded-ad route needs both the server's canContinueByAds flag and ads being
			// enabled. Otherwise the shared data is cleared and the tournament is ended.
			if (TournamentBuyLivesOnGoingCommand.OnGoingProcessToBuyHeartData.TournamentChanceToContinueResponse.canContinueByAds && RewardedAdManager.IsAdEnabled) {
				this.popupManager.GetRewardedAdTournamentPopup().Present();
			} else {
				TournamentBuyLivesOnGoingCommand.OnGoingProcessToBuyHeartData = null;
				this.TournamentWillNotContinueSignal.Dispatch();
			}

			// More than 0.1 s left is reported as the player closing the popup; anything less is
			// reported as a timeout, the path OnTimeOut also takes.
			if (this.remainingTime > 0.1f) {
				this.TournamentAnalytics.SendLivesPurchaseNotSuccessEvent(reason: "user_closed");
			} else {
				this.TournamentAnalytics.SendLivesPurchaseNotSuccessEvent(reason: "time_out");
			}

			this.timeoutSeconds = this.timeoutDefaultSeconds;
			Dismiss();
		}

		public override void HandleBackButton() {
			NoButtonPressed();
		}

		protected override void OnTimeOut() {
			NoButtonPressed();
		}

		protected override void OnCountdown(float remainingTime) {
			this.remainingTime = remainingTime;
			SetFormattedSeconds(seconds: remainingTime);
			SetTimerFrontWidth(seconds: remainingTime);
		}

		public override bool HasProgressBar() {
			return true;
		}

		private void SetFormattedSeconds(float seconds) {
			TimeSpan timeSpan = TimeSpan.FromSeconds(seconds);
			// Minutes are not capped at 59 and seconds are zero-padded, e.g. 75.4 s shows "1:15"
			// and 59.9 s shows "0:59".
			this.remainingTimeText.text = String.Format("{0}:{1:00}", (int)timeSpan.TotalMinutes, timeSpan.Seconds);
		}

		private void SetTimerFrontWidth(float seconds) {
			// The ratio is taken against the default duration, not timeoutSeconds. For example, 30
			// s of 60 gives 620 * 0.5 = 310, and times above the default make the bar wider than
			// 620.
			var reductionRatio = seconds / timeoutDefaultSeconds;
			var newWidth = timerFrontDefaultWidth * reductionRatio;
			timerFrontRectTransform.sizeDelta = new Vector2(newWidth, this.timerFrontRectTransform.rect.height);

		}

		public void SetPricePackage(Util.PricePackage pricePackage, int livesAmount) {
			this.pricePackage = pricePackage;
			this.livesAmount = livesAmount;
			SetPurchaseAmount(pricePackage: pricePackage);
			SetInlineData(livesAmount: livesAmount);
		}

		private void SetPurchaseAmount(Util.PricePackage pricePackage) {
			// Sprite 0 is used for gems and sprite 1 for coins. The amount is formatted with the
			// chip formatter for both currencies.
			string spriteTag = "<size=90%><sprite={0}></size>";
			if (pricePackage.type == Util.PricePackageType.PricePackageGems) {
				spriteTag = string.Format(format: spriteTag, arg0: 0);
			} else if (pricePackage.type == Util.PricePackageType.PricePackageCoins) {
				spriteTag = string.Format(format: spriteTag, arg0: 1);
			}
			this.purchaseAmountText.text = spriteTag + TextUtil.GetFormattedChipString(chips: pricePackage.amount);
		}

		private void SetInlineData(int livesAmount) {
			// Only exactly 3 lives uses the three-lives art and text; any other count is shown as
			// one life.
			if (livesAmount == 3) {
				this.inlineIcon.sprite = this.threeLivesIcon;
				this.inlineIcon.GetComponent<RectTransform>().sizeDelta = new Vector2(x: 250, y: 122);
				this.inlineText.text = "DON'T LET YOUR EFFORTS BE WASTED!\nREFILL ALL LIVES.";
			} else {
				this.inlineIcon.sprite = this.oneLifeIcon;
				this.inlineIcon.GetComponent<RectTransform>().sizeDelta = new Vector2(x: 123, y: 118);
				this.inlineText.text = "DON'T LET YOUR EFFORTS BE WASTED!\nREFILL +1 LIFE.";
			}
		}
	}
}
