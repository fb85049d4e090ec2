/*
 * Serializable shapes of the tournament info reply: the user's tournament progress with its gift
 * steps, general tournament details, and a per-step gift model with type checks.
 */
using net.fendenor.ginrummy;

namespace net.fendenor.ginrummy.tournament {
	[System.Serializable]
	public class TournamentInfoResponse : GinRummyResponse {
		public UserTournamentInfo tournamentInfo;
	}

	[System.Serializable]
	public class UserTournamentInfo {
		public int userTournamentId;

		public int winsCount;

		public int lostCount;

		public long startingChips;

		public long chipsToEarn;

		public int startingGems;

		public int gemsToEarn;

		public TournamentGiftModel[] giftSteps;

		public string status;

		public int bestRecord;
		
		public long createTime;
	}

	[System.Serializable]
	public class TournamentDetails {
		public int tournamentId;

		public long tournamentStartDate;

		public long tournamentEndDate;

		public int pointsToWin;

		public string gameWinType;

		public long remainingTime;
	}

	[System.Serializable]
	public class TournamentGiftModel
	{
		public int step;
		public long remainingTime;
		public bool isClaimed;
		public string type;

		/// <summary>
		/// The type checks compare against TournamentConstants names, and a null type throws;
		/// IsChest is true for any of the three chest tiers.
		/// </summary>
		public bool IsChip() {
			return type.Equals(TournamentConstants.GiftChips);
		}

		[System.Obsolete]
		public bool IsGiftBox() {
			return type.Equals(TournamentConstants.GiftOther);
		}

		public bool IsChest() {
			return type.Equals(TournamentConstants.GiftBronzeChest) || type.Equals(TournamentConstants.GiftSilverChest) || type.Equals(TournamentConstants.GiftGoldenChest);
		}
	}
}
