/*
 * Builds short colon-joined strings for purchase analytics, such as room name and bet, currency
 * and price, or feature and duration. Every method reuses one StringBuilder. Each clears it first
 * and returns a new string, so an earlier result stays valid after the next call.
 */
namespace Wellezo.GinRummyPlus.Analytics
{
	using net.fendenor.ginrummy;
	using System.Text;

	public class PurchaseAnalytics
	{
		public PurchaseAnalytics()
		{
		}

		[Inject]
		public GameModel gameModel { get; set; }

		[Inject]
		public LobbyModel lobbyModel { get; set; }

		public const string seperator = ":";
		private readonly StringBuilder stringBuilder = new StringBuilder();

		/// <summary>
		/// Scans every room without stopping at the first match, so a later room with the same id
		/// wins. For room "Pro" and bet 500 the result is "Pro:500"; with no match it is only
		/// "500".
		/// </summary>
		public string GetRoomAndBet(long bet)
		{
			string roomName = null;
			foreach (Room room in lobbyModel.Rooms)
			{
				if (gameModel.roomId.Equals((int)room.roomId))
				{
					roomName = room.name;
				}
			}

			if (roomName == null)
			{
				return bet.ToString();
			}

			stringBuilder.Length = 0;
			return stringBuilder.AppendFormat("{0}{1}{2}", roomName, seperator, bet.ToString()).ToString();
		}

		public string  GetParamsFormatted(string param1, string param2)
		{ 
			stringBuilder.Length = 0;
            return stringBuilder.AppendFormat("{0}{1}{2}", param1, seperator, param2).ToString();
        }

        public string GetFeatureWithDuration(string feature, int duration)
        {
			stringBuilder.Length = 0;
			return stringBuilder.AppendFormat("{0}{1}{2}", feature, seperator, duration).ToString();
		}

		public string GetCurrenyAndPrice(string currency,string price)
		{
			stringBuilder.Length = 0;
			return stringBuilder.AppendFormat("{0}{1}{2}", currency, seperator, price).ToString();
		}

	}
}
