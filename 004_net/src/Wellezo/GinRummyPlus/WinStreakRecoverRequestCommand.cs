using net.fendenor.gaminglib.network;
using strange.extensions.command.impl;

namespace Wellezo.GinRummyPlus {
	/// <summary>
	/// Sends one reused WinStreakRecoverRequest each time it runs; the answer comes back as a
	/// WinStreakRecoverResponse.
	/// </summary>
	public class WinStreakRecoverRequestCommand : Command {
		private readonly WinStreakRecoverRequest request = new WinStreakRecoverRequest();

		[Inject]
		public INetworkService NetworkService { get; set; }

		public override void Execute() {
			NetworkService.Send(request);
		}
	}
}
