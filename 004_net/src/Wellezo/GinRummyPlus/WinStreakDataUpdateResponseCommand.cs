/*
 * Handles a win-streak update response: it copies the response's win/lose data onto the game model
 * and then dispatches the update signal.
 */
using strange.extensions.command.impl;

namespace Wellezo.GinRummyPlus {
	public class WinStreakDataUpdateResponse : net.fendenor.ginrummy.GinRummyResponse {
		public net.fendenor.ginrummy.WinStreakData winLoseInfo;
	}

	public class WinStreakDataUpdateResponseCommand : Command {
		
		[Inject]
		public WinStreakDataUpdateResponse WinStreakDataUpdateResponse { get; set; }

		[Inject]
		public net.fendenor.ginrummy.GameModel GameModel { get; set; }

		[Inject]
		public net.fendenor.ginrummy.signals.WinStreakDataUpdateSignal WinStreakDataUpdateSignal { get; set; }

		public override void Execute() {
            // Assigned before the dispatch so listeners read the new data.
            GameModel.WinStreakData = WinStreakDataUpdateResponse.winLoseInfo;
			WinStreakDataUpdateSignal.Dispatch();
		}
	}
}
