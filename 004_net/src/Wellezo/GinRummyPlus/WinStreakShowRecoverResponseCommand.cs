using net.fendenor.ginrummy;
using strange.extensions.command.impl;

namespace Wellezo.GinRummyPlus {
	/// <summary>
	/// Keeps the offer in the user model and opens the chance, so the table panel and the lobby
	/// popup can show it.
	/// </summary>
	public class WinStreakShowRecoverResponseCommand : Command {

		[Inject]
		public WinStreakShowRecoverResponse WinStreakShowRecoverResponse { get; set; }

		[Inject]
		public UserModel UserModel { get; set; }

		public override void Execute() {
			UserModel.winStreakShowRecoverResponse = WinStreakShowRecoverResponse;
			UserModel.HasWinStreakRecoverChance = true;
		}
	}
}
