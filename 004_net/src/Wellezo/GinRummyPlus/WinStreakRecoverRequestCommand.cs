using net.fendenor.gaminglib.network;
using net.fendenor.ginrummy;
using strange.extensions.command.impl;

namespace Wellezo.GinRummyPlus {
	/// <summary>
	/// Asks the server to bring back the lost win streak for its gem price.
	/// </summary>
	public class WinStreakRecoverRequest : GinRummyRequest {
		public WinStreakRecoverRequest() {
			command = ProtocolConstants.WinStreakRecoverCommand;
		}
	}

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
