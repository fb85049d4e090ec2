using net.fendenor.ginrummy.signals;
using strange.extensions.command.impl;

namespace Wellezo.GinRummyPlus {
	/// <summary>
	/// Passes the server's error code on through WinStreakRecoverSignal, where the recover panel
	/// waits for it.
	/// </summary>
	public class WinStreakRecoverResponseCommand : Command {

		[Inject]
		public WinStreakRecoverResponse WinStreakRecoverResponse { get; set; }

		[Inject]
		public WinStreakRecoverSignal WinStreakRecoverSignal { get; set; }

		public override void Execute() {
			WinStreakRecoverSignal.Dispatch(WinStreakRecoverResponse.error_code);
		}
	}
}
