/*
 * Handles the reply to a continue (life purchase) request. Failure signals that the tournament
 * will not continue and reports a failed purchase; success only reports the purchase, and no model
 * is updated here.
 */
using net.fendenor.gaminglib.util;
using net.fendenor.ginrummy.signals;
using net.fendenor.ginrummy.tournament;
using Wellezo.GinRummyPlus.Analytics;

namespace net.fendenor.ginrummy.tournament {
	public class TournamentContinueCommand : strange.extensions.command.impl.Command {

		[Inject]
		public TournamentContinueResponse TournamentContinueResponse {get;set;}
		
		[Inject]
		public TournamentWillNotContinueSignal TournamentWillNotContinueSignal {get;set;}
		
		[Inject]
		public TournamentAnalytics TournamentAnalytics { get; set; }

		public override void Execute() {
			if (TournamentContinueResponse.isSuccess() == false) {
				TournamentWillNotContinueSignal.Dispatch();
				TournamentAnalytics.SendLivesPurchaseNotSuccessEvent("purchase_fail");
			} else {
				TournamentAnalytics.SendLivesPurchaseSuccessEvent();
			}
		}
	}
}
