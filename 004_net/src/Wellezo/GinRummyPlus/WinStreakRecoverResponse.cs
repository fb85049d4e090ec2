using net.fendenor.ginrummy;

namespace Wellezo.GinRummyPlus {
	/// <summary>
	/// Server answer to a recover request. Its error code tells the result: 0 recovered, 1 no
	/// streak to recover, 2 not enough gems.
	/// </summary>
	public class WinStreakRecoverResponse : GinRummyResponse {
	}
}
