using net.fendenor.ginrummy;

namespace Wellezo.GinRummyPlus {
	/// <summary>
	/// Asks the server to bring back the lost win streak for its gem price.
	/// </summary>
	public class WinStreakRecoverRequest : GinRummyRequest {
		public WinStreakRecoverRequest() {
			command = ProtocolConstants.WinStreakRecoverCommand;
		}
	}
}
