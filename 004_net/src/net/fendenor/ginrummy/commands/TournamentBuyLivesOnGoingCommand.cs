/*
 * Finishes a life purchase that is in progress for a tournament player. It reads the static
 * hand-off object set by TournamentChanceToContinueCommand and compares the player's chips or gems
 * with the chosen price. If the player can pay, it sends a continue request for one or three
 * lives; if not, it shows the buy popup again with the offer's remaining time. When neither life
 * option is offered, it signals that the tournament will not continue.
 */
using net.fendenor.gaminglib.network;
using net.fendenor.ginrummy;
using net.fendenor.ginrummy.tournament;
using Request = net.fendenor.gaminglib.network.Request;
using net.fendenor.ginrummy.signals;

namespace net.fendenor.ginrummy.commands {
	public class TournamentBuyLivesOnGoingCommand : strange.extensions.command.impl.Command {
		/// <summary>
		/// Shared state between commands; this command sets it back to null once a continue request
		/// has been sent.
		/// </summary>
		public static OnGoingProcessToBuyHeartData OnGoingProcessToBuyHeartData;

		[Inject]
		public TournamentActivateBuyLivesOnGoingSignal TournamentActivateBuyLivesOnGoingSignal { get; set; }

		[Inject]
		public IPopupManager PopupManager { get; set; }

		[Inject]
		public TournamentWillNotContinueSignal TournamentWillNotContinueSignal { get; set; }

		[Inject]
		public UserModel UserModel { get; set; }

		[Inject]
		public INetworkService NetworkService { get; set; }
		
		[Inject]
		public TournamentBuyLivesWaitForAnimationSignal TournamentBuyLivesWaitForAnimationSignal { get; set; }
		
		[Inject]
		public LoadingWidgetController LoadingWidgetController { get; set; }

		public TournamentBuyLivesOnGoingCommand() {
		}

		public override void Execute() {
			// Hidden first so the loading widget also goes away on the early return below.
			LoadingWidgetController.HideLoadingWidget();
			
			if (OnGoingProcessToBuyHeartData == null || OnGoingProcessToBuyHeartData.pricePackage == null)
				return;
			
			var pricePackage = OnGoingProcessToBuyHeartData.pricePackage;
			long currencyAmount;

			if (pricePackage.type == Util.PricePackageType.PricePackageCoins) {
				currencyAmount = UserModel.user.chips;
			} else {
				currencyAmount = UserModel.user.gems;
			}
			
			// Example: a 500-chip price with 480 chips held skips the request and shows a popup
			// again.
			if (currencyAmount >= pricePackage.amount) {
				var livesRequested = OnGoingProcessToBuyHeartData.buyThreeLives ? 3 : 1;
				TournamentBuyLivesWaitForAnimationSignal.Dispatch();
				var tournamentContinueRequest = new TournamentContinueRequest(livesRequested);
				NetworkService.Send(tournamentContinueRequest);
				// Cleared so that running again returns at the null check instead of sending a
				// second request for the same purchase.
				OnGoingProcessToBuyHeartData = null;
			} else {
				// The stored server reply decides which popup comes back, in the same order as the
				// first offer but without the ad option.
				var tournamentChanceToContinueResponse = OnGoingProcessToBuyHeartData.TournamentChanceToContinueResponse;
				var remainingSeconds = OnGoingProcessToBuyHeartData.remainingSeconds;
				
				if (tournamentChanceToContinueResponse.canGetThreeLives && tournamentChanceToContinueResponse.canGetOneLive) {
					ShowTwoChoicePopup(tournamentChanceToContinueResponse, remainingSeconds);
				} else if (tournamentChanceToContinueResponse.canGetThreeLives || tournamentChanceToContinueResponse.canGetOneLive) {
					ShowOneChoicePopup(tournamentChanceToContinueResponse, remainingSeconds);
				} else {
					TournamentWillNotContinueSignal.Dispatch();
				}
			}
		}

		private void ShowTwoChoicePopup(TournamentChanceToContinueResponse tournamentChanceToContinueResponse, float remainingTime) {
			var popup = PopupManager.GetBuyLifeTournamentPopup();
			var priceOneLife = new Util.PricePackage(tournamentChanceToContinueResponse.forOneLife);
			var priceThreeLives = new Util.PricePackage(tournamentChanceToContinueResponse.forThreeLives);
			popup.SetPricePackages(priceOneLife, priceThreeLives, tournamentChanceToContinueResponse.discountRate);
			popup.timeoutSeconds = remainingTime;
			popup.Present();
		}

		/// <summary>
		/// With only one option offered, the one-life price is used if it is available, otherwise
		/// the three-life price; the second argument is the life count shown.
		/// </summary>
		private void ShowOneChoicePopup(TournamentChanceToContinueResponse tournamentChanceToContinueResponse, float remainingTime) {
			var popup = PopupManager.GetBuyLifeToContinueTournamentPopup();

			if (tournamentChanceToContinueResponse.canGetOneLive) {
				var priceOneLife = new Util.PricePackage(tournamentChanceToContinueResponse.forOneLife);
				popup.SetPricePackage(priceOneLife, 1);
			} else {
				var priceThreeLives = new Util.PricePackage(tournamentChanceToContinueResponse.forThreeLives);
				popup.SetPricePackage(priceThreeLives, 3);
			}
			popup.timeoutSeconds = remainingTime;
			popup.Present();
		}
	}

	/// <summary>
	/// Hand-off record between the two commands: the server offer, whether three lives were picked,
	/// the seconds left on the offer, and the chosen price.
	/// </summary>
	public class OnGoingProcessToBuyHeartData
	{
		public TournamentChanceToContinueResponse TournamentChanceToContinueResponse;
		public bool buyThreeLives;
		public float remainingSeconds;
		public Util.PricePackage pricePackage;
	}
}
