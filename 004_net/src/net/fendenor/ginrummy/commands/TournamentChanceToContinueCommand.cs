/*
 * Reacts to the server's chance-to-continue reply by choosing what the player sees next: a popup
 * offering both one and three lives, a popup with the single available option, a rewarded-ad
 * popup, or a tournament-ended notice. On success it first stores this reply in a new hand-off
 * object on TournamentBuyLivesOnGoingCommand, so the purchase step can show the same offer again
 * if the player lacks currency. Each life popup plays an opening sound and reports which purchase
 * screen was shown. The continue signal is dispatched after every reply, whether it succeeded or
 * failed.
 */
using net.fendenor.ginrummy;
using net.fendenor.ginrummy.signals;
using Wellezo.GinRummyPlus.Analytics;

namespace net.fendenor.ginrummy.commands {
	public class TournamentChanceToContinueCommand : strange.extensions.command.impl.Command {

		[Inject]
		public TournamentChanceToContinueResponse TournamentChanceToContinueResponse {get ;set;}

		[Inject]
		public IPopupManager PopupManager { get; set; }

		[Inject]
		public TournamentChanceToContinueSignal TournamentChanceToContinueSignal { get; set; }

		[Inject]
		public TournamentErrorSignal TournamentErrorSignal { get; set; }

		[Inject]
		public TournamentWillNotContinueSignal TournamentWillNotContinueSignal { get; set; }

		[Inject]
		public net.fendenor.gaminglib.audio.IAudioManager AudioManager { get; set; }
		
		[Inject]
		public TournamentAnalytics TournamentAnalytics { get; set; }

		public TournamentChanceToContinueCommand()
		{
		}

		public override void Execute()
		{
			if (TournamentChanceToContinueResponse.isSuccess()) {
				// A fresh hand-off replaces any earlier one, so a later purchase works from this
				// latest offer.
				TournamentBuyLivesOnGoingCommand.OnGoingProcessToBuyHeartData = new OnGoingProcessToBuyHeartData();
				TournamentBuyLivesOnGoingCommand.OnGoingProcessToBuyHeartData.TournamentChanceToContinueResponse = TournamentChanceToContinueResponse;
				// Order matters: paid options come before ads, ads are offered only when the
				// server allows them and rewarded ads are enabled, and with none of these the
				// tournament ends.
				if (TournamentChanceToContinueResponse.canGetThreeLives && TournamentChanceToContinueResponse.canGetOneLive)
				{
					ShowTwoChoicePopup();
				}
				else if (TournamentChanceToContinueResponse.canGetThreeLives || TournamentChanceToContinueResponse.canGetOneLive)
				{
					ShowOneChoicePopup();
				}
				else if (TournamentChanceToContinueResponse.canContinueByAds && RewardedAdManager.IsAdEnabled)
				{
					ShowRewardedAdTournamentPopup();
				}
				else
				{
					ShowTournamentEndPopup();
				}
			} else {
				// On failure no popup appears and the hand-off object is left as it was.
				TournamentErrorSignal.Dispatch(TournamentChanceToContinueResponse.error_code);	
			}
			
			TournamentChanceToContinueSignal.Dispatch();
		}

		private void ShowTwoChoicePopup()
		{
			AudioManager.PlaySfx("Tournament Continue Popup Opening", true);
			var popup = PopupManager.GetBuyLifeTournamentPopup();
			var priceOneLife = new Util.PricePackage(TournamentChanceToContinueResponse.forOneLife);
			var priceThreeLives = new Util.PricePackage(TournamentChanceToContinueResponse.forThreeLives);
			// The discount rate is passed along with both prices; unlike the purchase step's
			// version, this popup gets no timeout.
			popup.SetPricePackages(priceOneLife, priceThreeLives, TournamentChanceToContinueResponse.discountRate);
			popup.Present();
			
			TournamentAnalytics.SendLivesPurchaseScreenEvent(TournamentAnalytics.LivePurchaseType.Double);
		}
		
		private void ShowRewardedAdTournamentPopup() {
			var rewardedAdTournamentPopup = PopupManager.GetRewardedAdTournamentPopup();
			rewardedAdTournamentPopup.Present();

			TournamentAnalytics.SendLivesPurchaseScreenEvent(TournamentAnalytics.LivePurchaseType.RewardedAd);
		}

		private void ShowOneChoicePopup() {
			AudioManager.PlaySfx("Tournament Continue Popup Opening", true);
			var popup = PopupManager.GetBuyLifeToContinueTournamentPopup();

			// Exactly one of the two flags is true here, so this picks the offered option and the
			// life count shown with it.
			if (TournamentChanceToContinueResponse.canGetOneLive) {
				var priceOneLife = new Util.PricePackage(TournamentChanceToContinueResponse.forOneLife);
				popup.SetPricePackage(priceOneLife, 1);
			} else {
				var priceThreeLives = new Util.PricePackage(TournamentChanceToContinueResponse.forThreeLives);
				popup.SetPricePackage(priceThreeLives, 3);
			}
			popup.Present();
			
			TournamentAnalytics.SendLivesPurchaseScreenEvent(TournamentAnalytics.LivePurchaseType.Single);
		}

		/// <summary>
		/// The Ok action clears the pending purchase data before announcing that the tournament
		/// will not continue.
		/// </summary>
		private void ShowTournamentEndPopup() {
			var popup = PopupManager.GetInfoPopup();
			popup.headerText.text = "Tournament Ended";
			popup.infoText.text = "You lost 3 lives & you're eliminated.\nYou can start over it anytime.\nGood luck";
			popup.SetButtonText("Ok");
			popup.defaultAction = () => {
				TournamentBuyLivesOnGoingCommand.OnGoingProcessToBuyHeartData = null;
				TournamentWillNotContinueSignal.Dispatch();
			};
			popup.Present();	
		}
	}
}
