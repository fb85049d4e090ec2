/*
 * Stores per-feature unlock details in four parallel string arrays indexed by the FeatureType
 * value, then reports them as feature track events. A SetFeatureUnlockData call must come before
 * SendFeatureUnlockEvent for the same type. The slots keep their last values and nothing here
 * clears them. The private-table methods build their events from their arguments alone. Every send
 * goes through ZTrackManager.SendFeatureEvent with the current user level.
 */
using net.fendenor.ginrummy;
using Wellezo.Dravalin.Services.Track;

namespace Wellezo.GinRummyPlus.Analytics
{
	public class FeaturesAnalytics
	{
		/// <summary>
		/// A FeatureType value outside 0 to 3 throws IndexOutOfRangeException, since each array has
		/// featureAmount (4) slots; the chip/gem level is captured here, before the unlock, and
		/// reported later as stored.
		/// </summary>
		public void SetFeatureUnlockData(FeatureType type, long price, bool isGem, string unlockResource)
		{
			int index = (int)type;
			this.price[index] = price.ToString();
			this.currency[index] = (isGem ? "gem" : "coin");
			this.userChipGemLevelBeforeUnlock[index] = this.ZTrackHelper.GetUserChipGemLevel();
			this.unlockResource[index] = unlockResource;
		}

		/// <summary>
		/// Leaves price and currency as an earlier call stored them for this type, or null, for the
		/// next send.
		/// </summary>
		public void SetFeatureUnlockData(FeatureType type, string unlockResource)
		{
			int index = (int)type;
			this.unlockResource[index] = unlockResource;
			this.userChipGemLevelBeforeUnlock[index] = this.ZTrackHelper.GetUserChipGemLevel();
		}

		public void SendFeatureUnlockEvent(FeatureType type, int days)
		{
			int index = (int)type;
			int userLevel = this.GetUserLevel();
			string featureResource = this.unlockResource[index];
			// With "250", "gem" and days 7 this sends "7 days" and "250:gem"; if price and
			// currency were never set, the null halves concatenate as empty and the field is just
			// ":".
			Taxonomy taxonomyData = new Taxonomy(type.ToString(), "unlock", this.GetDuration(days), this.price[index] + ":" + this.currency[index], this.userChipGemLevelBeforeUnlock[index]);
			this.ZTrackManager.SendFeatureEvent(userLevel, taxonomyData, featureResource);
		}

		public void SendFeaturePrivateTableEvent(string eventName, JoinTableResponse response = null)
		{
			string featureResource = null;
			string ext = null;
			if (response != null)
			{
				featureResource = response.tableInfo.bet.ToString();
				int gameType = Table.GetGameType(response.tableInfo.gameType);
				// E.g. game type 1, isOnlyGin false and safeChips 500 give ext "1:knock&gin:500".
				string ruleName = (!response.tableInfo.isOnlyGin) ? "knock&gin" : "straight";
				int safeChips = response.tableInfo.safeChips;
				ext = gameType + ":" + ruleName + ":" + safeChips;
			}
			int userLevel = this.GetUserLevel();
			Taxonomy taxonomyData = new Taxonomy("private_table", eventName, null, ext, this.ZTrackHelper.GetUserChipGemLevel());
			this.ZTrackManager.SendFeatureEvent(userLevel, taxonomyData, featureResource);
		}

		public void SendFeaturePrivateTableOfferEvent(string eventName, int days = -1, long price = 0L, bool isGem = true)
		{
			string ext = null;
			// days -1 means no offer details: duration and ext stay null and price and isGem are
			// ignored; days 0, price 100 and isGem false give "life_time" and "100:coin".
			if (days != -1)
			{
				string currencyName = isGem ? "gem" : "coin";
				ext = price + ":" + currencyName;
			}
			int userLevel = this.GetUserLevel();
			Taxonomy taxonomyData = new Taxonomy("private_table", eventName, this.GetDuration(days), ext, this.ZTrackHelper.GetUserChipGemLevel());
			this.ZTrackManager.SendFeatureEvent(userLevel, taxonomyData, null);
		}

		private int GetUserLevel()
		{
			if (this.UserModel.user == null)
			{
				return 0;
			}
			return this.UserModel.user.level;
		}

		private string GetDuration(int days)
		{
			if (days == -1)
			{
				return null;
			}
			if (days == 0)
			{
				return "life_time";
			}
			// E.g. 30 gives "30 days"; a negative other than -1, such as -2, gives "-2 days".
			return days + " days";
		}

		[Inject]
		public UserModel UserModel { get; set; }

		[Inject]
		public IZTrackManager ZTrackManager { get; set; }

		[Inject]
		public ZTrackHelper ZTrackHelper { get; set; }

		public const string Delimiter = ":";

		private static int featureAmount = 4;

		private string[] price = new string[FeaturesAnalytics.featureAmount];

		private string[] currency = new string[FeaturesAnalytics.featureAmount];

		private string[] unlockResource = new string[FeaturesAnalytics.featureAmount];

		private string[] userChipGemLevelBeforeUnlock = new string[FeaturesAnalytics.featureAmount];
	}
}
