/*
 * Server reply saying which continue options are on offer (one life, three lives, or ads), with
 * the price of each life option and a discount rate.
 */
using net.fendenor.ginrummy;
using System;

namespace net.fendenor.ginrummy{
	[System.Serializable]
	public class TournamentChanceToContinueResponse : GinRummyResponse {
		public bool canGetThreeLives;
		public bool canGetOneLive;
		public bool canContinueByAds;
		public PricePopupInfo forOneLife;
		public PricePopupInfo forThreeLives;
		public float discountRate;
	}

	[System.Serializable]
	public class PricePopupInfo{
		public string type;
		public long amount;
	}
}
