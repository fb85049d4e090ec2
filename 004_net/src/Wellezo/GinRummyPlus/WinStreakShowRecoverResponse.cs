using net.fendenor.ginrummy;

namespace Wellezo.GinRummyPlus {
	/// <summary>
	/// Server offer to bring back a lost win streak: the streak's win count and its price in gems.
	/// </summary>
	public class WinStreakShowRecoverResponse : GinRummyResponse {
		public int winsCount;
		public int gemsToContinue;
	}
}
