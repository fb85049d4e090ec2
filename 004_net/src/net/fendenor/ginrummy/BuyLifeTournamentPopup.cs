/*
 * Runs a timed offer to buy extra tournament lives, one life for the first price package or three
 * for the second, which SetPricePackages must supply before a button is pressed. Activation starts
 * the countdown from timeoutSeconds, and each tick redraws the time text and the shrinking bar. A
 * purchase either sends TournamentContinueRequest when the user has enough currency, or opens the
 * buy-coins view and records the choice in the static
 * TournamentBuyLivesOnGoingCommand.OnGoingProcessToBuyHeartData. Closing hands off to a
 * rewarded-ad or confirm popup holding a reference back here. Every exit path hides the profile
 * view and dispatches the lifetime signal with false, matching the true sent on activation.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using net.fendenor.ginrummy.commands;
using net.fendenor.ginrummy.tournament;
using net.fendenor.ginrummy.billing;
using net.fendenor.gaminglib.network;
using net.fendenor.gaminglib.util;
using net.fendenor.ginrummy.signals;
using Wellezo.GinRummyPlus.Analytics;

namespace net.fendenor.ginrummy
{
    public class BuyLifeTournamentPopup : Popup
	{
		[SerializeField]
		private GameObject saveRibbon;
		[SerializeField]
		private TextMeshProUGUI saveRibbonText;
		[SerializeField]
		private TextMeshProUGUI firstPurchaseAmountText;
		[SerializeField]
		private UnityEngine.UI.Image firstPurchaseTypeImage;
		[SerializeField]
		private TextMeshProUGUI secondPurchaseAmountText;
		[SerializeField]
		private UnityEngine.UI.Image secondPurchaseTypeImage;
		[SerializeField]
		private Sprite coinIcon;
		[SerializeField]
		private Sprite gemIcon;
		[SerializeField]
		private RectTransform timerFrontRectTransform;
		[SerializeField]
		private TextMeshProUGUI remainingTimeText;
		[SerializeField]
		public float timeoutSeconds;

		/// <summary>
		/// Last value from OnCountdown; stored in the shared purchase data when the user cannot
		/// afford a package.
		/// </summary>
		private float remainingTime;
		private Util.PricePackage firstPricePackage;
		private Util.PricePackage secondPricePackage;
		/// <summary>
		/// Bar width for a full timeoutDefaultSeconds; SetTimerFrontWidth scales it down.
		/// </summary>
		private float timerFrontDefaultWidth = 620f;
		/// <summary>
		/// Denominator for the bar ratio, and the value timeoutSeconds is restored to on each exit
		/// except an unaffordable purchase.
		/// </summary>
		[HideInInspector]
		public float timeoutDefaultSeconds = 60f;

        [Inject]
        public IPopupManager PopupManager { get; set; }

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
        public TournamentAnalytics TournamentAnalytics { get; set; }

        protected override void OnActivate()
		{
            base.OnActivate();
            // Sets the base countdown length from timeoutSeconds, which callers can set before
            // presenting.
            timeout = timeoutSeconds;
			SetFormattedSeconds(timeoutSeconds);
			SetTimerFrontWidth(timeoutSeconds);
			StartTimeout();
			ProfileView.ShowAlwaysOnProfileView();
			TournamentBuyLivesPopupLifetimeSignal.Dispatch(true);
		}

		public void FirstChoiceButtonPressed()
		{
			BuyLives(firstPricePackage, 1);
		}

		public void SecondChoiceButtonPressed()
		{
			BuyLives(secondPricePackage, 3);
		}

		public void CloseButtonPressed()
		{
			// The countdown pauses while the follow-up popup is open; ConfirmTournamentPopup
			// resumes it on either answer.
			PauseCountdown();
			// Only the closing animation runs here, with no dismissal, so the follow-up popup can
			// reopen this instance.
			StartCoroutine(ClosingAnimation(gameObject, popupClosingTime, 0f, screenSizeScaleRatio));
			// Reads the shared purchase data, so it must not be null here; the ad offer appears
			// only when the server response allows it and ads are enabled.
			if (TournamentBuyLivesOnGoingCommand.OnGoingProcessToBuyHeartData.TournamentChanceToContinueResponse.canContinueByAds && RewardedAdManager.IsAdEnabled)
			{
                RewardedAdTournamentPopup rewardedAdTournamentPopup = popupManager.GetRewardedAdTournamentPopup();
				rewardedAdTournamentPopup.parentPopup = this;
				rewardedAdTournamentPopup.Priority = PopupPriorty.ShowImmediately;
				rewardedAdTournamentPopup.Present();
			}
			else
			{
                ConfirmTournamentPopup confirmTournamentPopup = popupManager.GetConfirmTournamentPopup();
				confirmTournamentPopup.parentPopup = this;
				confirmTournamentPopup.Priority = PopupPriorty.ShowImmediately;
				confirmTournamentPopup.Present();
			}
		}

		public override void HandleBackButton()
		{
			CloseButtonPressed();
		}

		/// <summary>
		/// Time running out counts as a failed purchase and ends the tournament through Dismiss.
		/// </summary>
		protected override void OnTimeOut()
		{
			TournamentAnalytics.SendLivesPurchaseNotSuccessEvent("time_out");
			Dismiss();
		}

		/// <summary>
		/// Declared without override, so it hides the base Dismiss: calls through a Popup reference
		/// reach only the base method, skipping the shared-data clear and the will-not-continue
		/// signal.
		/// </summary>
		public void Dismiss()
		{
			TournamentBuyLivesOnGoingCommand.OnGoingProcessToBuyHeartData = null;
			TournamentWillNotContinueSignal.Dispatch();
			timeoutSeconds = timeoutDefaultSeconds;
			ProfileView.HideAlwaysOnProfileView();
			TournamentBuyLivesPopupLifetimeSignal.Dispatch(false);
			base.Dismiss();
		}

		/// <summary>
		/// Leaves the shared purchase data and the tournament untouched, unlike Dismiss.
		/// </summary>
		public void DismissWithoutEndingTournament()
		{
			timeoutSeconds = timeoutDefaultSeconds;
			ProfileView.HideAlwaysOnProfileView();
			TournamentBuyLivesPopupLifetimeSignal.Dispatch(false);
			base.Dismiss();
		}

		protected override void OnCountdown(float remainingTime)
		{
			this.remainingTime = remainingTime;
			SetFormattedSeconds(remainingTime);
			SetTimerFrontWidth(remainingTime);
		}

		public override bool HasProgressBar()
		{
			return true;
		}

		private void SetFormattedSeconds(float seconds)
		{
			// For 75.4 seconds, TotalMinutes is 1.256 and Seconds is 15, so the text reads "1:15";
			// fractions are dropped.
			TimeSpan timeSpan = TimeSpan.FromSeconds((double)seconds);
			remainingTimeText.text = string.Format("{0}:{1:00}", (int)timeSpan.TotalMinutes, timeSpan.Seconds);
		}

		private void SetTimerFrontWidth(float seconds)
		{
			// The ratio uses the default, not timeoutSeconds: 30 seconds left of a 60 default
			// gives 0.5 and a width of 310, and a popup started below the default begins with a
			// shorter bar.
			float num = seconds / timeoutDefaultSeconds;
			float num2 = timerFrontDefaultWidth * num;
			timerFrontRectTransform.sizeDelta = new Vector2(num2, timerFrontRectTransform.rect.height);
		}

		private void SetSaveRibbonText(float discountRate)
		{
			// Only rates strictly between 0 and 100 show the ribbon; {0:0} rounds, so 24.6 shows
			// as "25%".
			if (discountRate < 100f && discountRate > 0f)
			{
				saveRibbon.SetActive(true);
				saveRibbonText.text = string.Format("{0:0}%\nSAVE", discountRate);
			}
			else
			{
				saveRibbon.SetActive(false);
			}
		}

		public void SetPricePackages(Util.PricePackage firstPricePackage, Util.PricePackage secondPricePackage, float discountRate)
		{
			this.firstPricePackage = firstPricePackage;
			this.secondPricePackage = secondPricePackage;
			SetPurchaseAmounts(firstPricePackage.amount, secondPricePackage.amount);
			SetPurchaseTypes(firstPricePackage.type, secondPricePackage.type);
			SetSaveRibbonText(discountRate);
		}

		private void SetPurchaseAmounts(long firstAmount, long secondAmount)
		{
			firstPurchaseAmountText.text = TextUtil.GetFormattedChipString(firstAmount, ",", false, true, true, false);
			secondPurchaseAmountText.text = TextUtil.GetFormattedChipString(secondAmount, ",", false, true, true, false);
		}

		private void SetPurchaseTypes(Util.PricePackageType firstPricePackageType, Util.PricePackageType secondPricePackageType)
		{
			// Gem icons are 57 by 50 and coin icons 50 by 50; any other package type leaves the
			// image as it was.
			if (firstPricePackageType == Util.PricePackageType.PricePackageGems)
			{
				firstPurchaseTypeImage.GetComponent<RectTransform>().sizeDelta = new Vector2(57f, 50f);
				firstPurchaseTypeImage.sprite = gemIcon;
			}
			else if (firstPricePackageType == Util.PricePackageType.PricePackageCoins)
			{
				firstPurchaseTypeImage.GetComponent<RectTransform>().sizeDelta = new Vector2(50f, 50f);
				firstPurchaseTypeImage.sprite = coinIcon;
			}
			if (secondPricePackageType == Util.PricePackageType.PricePackageGems)
			{
				secondPurchaseTypeImage.GetComponent<RectTransform>().sizeDelta = new Vector2(57f, 50f);
				secondPurchaseTypeImage.sprite = gemIcon;
			}
			else if (secondPricePackageType == Util.PricePackageType.PricePackageCoins)
			{
				secondPurchaseTypeImage.GetComponent<RectTransform>().sizeDelta = new Vector2(50f, 50f);
				secondPurchaseTypeImage.sprite = coinIcon;
			}
		}

		private void BuyLives(Util.PricePackage pricePackage, int lives)
		{
			long userMoney;
			bool isGems;
			string currencyType;
			// Any type other than coins is checked against the gem balance.
			if (pricePackage.type == Util.PricePackageType.PricePackageCoins)
			{
				userMoney = UserModel.user.chips;
				isGems = false;
				currencyType = "Chip";
			}
			else
			{
				userMoney = UserModel.user.gems;
				isGems = true;
				currencyType = "Gem";
			}
			// The button event is logged before the balance check, so it fires whether or not the
			// purchase goes ahead.
			TournamentAnalytics.SendLivesPurchaseButtonEvent(pricePackage.amount, currencyType, lives);
			// An equal balance is enough: 500 chips can pay a 500-chip package.
			if (userMoney >= pricePackage.amount)
			{
				TournamentBuyLivesWaitForAnimationSignal.Dispatch();
				NetworkService.Send(new TournamentContinueRequest(lives));
				// Clearing the shared data marks the buy flow as finished.
				TournamentBuyLivesOnGoingCommand.OnGoingProcessToBuyHeartData = null;
				timeoutSeconds = timeoutDefaultSeconds;
			}
			else
			{
				BuyCoinsView.PresentBuyCoinsView("TournamentPopupDoubleChoice", isGems);
				// Writes into the shared purchase data, which must already exist; only the second
				// button (three lives) sets buyThreeLives.
				TournamentBuyLivesOnGoingCommand.OnGoingProcessToBuyHeartData.buyThreeLives = (lives == 3);
				TournamentBuyLivesOnGoingCommand.OnGoingProcessToBuyHeartData.remainingSeconds = remainingTime;
				TournamentBuyLivesOnGoingCommand.OnGoingProcessToBuyHeartData.pricePackage = pricePackage;
				UserModel.purchaseModel = new PurchaseModel("tournament_lobby", "retry", "not_enough");
			}
			ProfileView.HideAlwaysOnProfileView();
			TournamentBuyLivesPopupLifetimeSignal.Dispatch(false);
			// Calls the base Dismiss, so neither branch dispatches
			// TournamentWillNotContinueSignal.
			base.Dismiss();
		}
	}
}
