/*
 * Builds the strings and numbers that describe the current table, room, game result and user for
 * tracking events, and sends the finished events through the injected IZTrackManager. The Get
 * methods read GameModel, UserModel and LobbyModel fresh on each call. The Send methods combine
 * several Get results into a five-field Taxonomy, a numeric value and an attribute string.
 * GetRoundAndJackpot, GetUserChipGemLevel, GetUserChipGem and GetAdReward share one StringBuilder
 * and clear it before building, so a result is a separate string that the next call does not
 * change.
 */
using System.Text;
using net.fendenor.ginrummy;

namespace Wellezo.GinRummyPlus.Analytics
{
    public class ZTrackHelper
    {
        public const string Delimiter = ":";
        readonly StringBuilder StringBuilder = new StringBuilder();

        [Inject] public GameModel GameModel { get; set; }
        [Inject] public UserModel UserModel { get; set; }
        [Inject] public LobbyModel LobbyModel { get; set; }
        [Inject] public IZTrackManager ZTrackManager { get; set; }

        /// <summary>
        /// Tournament tables get a fixed name without any search. Otherwise the lobby rooms are
        /// scanned for one whose id, cast to int, equals the game's room id. An empty string comes
        /// back when no room matches.
        /// </summary>
        public string GetRoomName()
        {
            if (GameModel.IsTournamentTable) return "tournament";
            foreach (Room room in LobbyModel.Rooms)
            {
                if (GameModel.roomId.Equals((int)room.roomId))
                    return room.name;
            }
            return string.Empty;
        }

        public string GetTableType()
        {
            // The checks run in priority order, so a tournament table is "event" without TableInfo
            // being read. A table that is neither tournament, private nor standard yields an empty
            // string.
            string tableType = string.Empty;
            if (GameModel.IsTournamentTable) tableType = "event";
            else if (GameModel.TableInfo.isPrivate) tableType = "private";
            else if (GameModel.TableInfo.IsStandard) tableType = "classic";
            return tableType;
        }

        public string GetEndGameReason(EndGameResponse endGameResponse)
        {
            // Each later check overwrites the earlier result, so priority rises going down. A win
            // with a missing opponent reports "opponent_leave", and three or more opponent
            // auto-plays report "opponent_kick" whatever came before.
            string endGameReason = "lose";
            // The winner field is a string, so it is compared with the user's uid converted to
            // text.
            if (endGameResponse.winner.Equals(UserModel.user.uid.ToString()))
                endGameReason = "win";
            if (GameModel.Opponent == null)
                endGameReason = "opponent_leave";
            if (GameModel.opponentAutoPlayCount >= 3)
                endGameReason = "opponent_kick";
            return endGameReason;
        }

        public string GetEndGameReason(LeaveTableResponse leaveTableResponse)
        {
            return leaveTableResponse.autoKick ? "kick_out" : "leave";
        }

        /// <summary>
        /// Produces "round:jackpot". With roundId 4 and 500 safe chips this is "4:500", and it is
        /// "4:0" when winSafe is true.
        /// </summary>
        public string GetRoundAndJackpot(bool winSafe)
        {
            StringBuilder.Length = 0;
            StringBuilder.Append(GameModel.roundId);
            StringBuilder.Append(Delimiter);
            StringBuilder.Append(winSafe ? 0 : GameModel.safeChips);
            return StringBuilder.ToString();
        }

        /// <summary>
        /// Returns "chips:gems:level", for example "1200:5:7", or an empty string while no user is
        /// loaded.
        /// </summary>
        public string GetUserChipGemLevel()
        {
            if (UserModel.user == null)
                return string.Empty;
            StringBuilder.Length = 0;
            StringBuilder.Append(UserModel.user.chips);
            StringBuilder.Append(Delimiter);
            StringBuilder.Append(UserModel.user.gems);
            StringBuilder.Append(Delimiter);
            StringBuilder.Append(UserModel.user.level);
            return StringBuilder.ToString();
        }

        public string GetUserChipGem()
        {
            if (UserModel.user == null)
                return string.Empty;
            StringBuilder.Length = 0;
            StringBuilder.Append(UserModel.user.chips);
            StringBuilder.Append(Delimiter);
            StringBuilder.Append(UserModel.user.gems);
            return StringBuilder.ToString();
        }

        public long GetGameBet()
        {
            return GameModel.TableInfo == null ? 0L : GameModel.TableInfo.bet;
        }

        public string GetGameType()
        {
            return GameModel.TableInfo == null ? string.Empty : Table.GetGameType(GameModel.TableInfo.gameType).ToString();
        }

        /// <summary>
        /// Only a winning user gains chips: the table bet, truncated to int, plus the table's safe
        /// chips when winSafe is set. A bet of 100 with 50 safe chips and winSafe gives 150, and a
        /// loss gives 0. The user and TableInfo must be non-null here.
        /// </summary>
        public int GetEndGameChipChange(EndGameResponse endGameResponse)
        {
            int chipChange = 0;
            if (endGameResponse.winner.Equals(UserModel.user.uid.ToString()))
            {
                chipChange += (int)GameModel.TableInfo.bet;
                if (endGameResponse.winSafe)
                    chipChange += GameModel.TableInfo.safeChips;
            }
            return chipChange;
        }

        public string GetGameId()
        {
            return GameModel.gameId.ToString();
        }

        /// <summary>
        /// The Taxonomy fields follow a fixed order: table type, room, end reason, round and
        /// jackpot, then chips, gems and level. The game id goes as the attribute.
        /// </summary>
        public void SendGameEndEvent(EndGameResponse endGameResponse)
        {
            int chipChange = GetEndGameChipChange(endGameResponse);
            string attribute = GetGameId();
            Wellezo.Dravalin.Services.Track.Taxonomy taxonomy = new Wellezo.Dravalin.Services.Track.Taxonomy(
                GetTableType(), GetRoomName(), GetEndGameReason(endGameResponse), GetRoundAndJackpot(endGameResponse.winSafe),
                GetUserChipGemLevel());
            ZTrackManager.SendGameEndEvent(chipChange, taxonomy, attribute);
        }

        public void SendGameEndEvent(LeaveTableResponse leaveTableResponse)
        {
            // Leaving reports a chip change of 0. Passing false keeps the current safe chips in
            // the round and jackpot field.
            int chipChange = 0;
            string attribute = GetGameId();
            Wellezo.Dravalin.Services.Track.Taxonomy taxonomy = new Wellezo.Dravalin.Services.Track.Taxonomy(
                GetTableType(), GetRoomName(), GetEndGameReason(leaveTableResponse), GetRoundAndJackpot(false),
                GetUserChipGemLevel());
            ZTrackManager.SendGameEndEvent(chipChange, taxonomy, attribute);
        }

        public void SendAdMonetizationEvent(string state, string placement, int reward, string adId)
        {
            // Rewarded ads are marked "rewarded", and the reward amount becomes the event value.
            Wellezo.Dravalin.Services.Track.Taxonomy taxonomy = new Wellezo.Dravalin.Services.Track.Taxonomy(
                "rewarded", state, placement, "unity_ads",
                GetUserChipGemLevel());
            ZTrackManager.SendAdMonetizationEvent(reward, taxonomy, adId);
        }

        public void SendAdInterstitialEvent(string state, string placement, string adId)
        {
            Wellezo.Dravalin.Services.Track.Taxonomy taxonomy = new Wellezo.Dravalin.Services.Track.Taxonomy(
                "interstitial", state, placement, "unity_ads",
                GetUserChipGemLevel());
            // Interstitials share the ad monetization event but carry no reward, so the value is
            // 0.
            ZTrackManager.SendAdMonetizationEvent(0, taxonomy, adId);
        }

        /// <summary>
        /// Amount 100 with type "gems" gives "100:gems".
        /// </summary>
        public string GetAdReward(long amount, string rewardType)
        {
            StringBuilder.Length = 0;
            return StringBuilder.AppendFormat("{0}{1}{2}", amount, Delimiter, rewardType).ToString();
        }

        public void SendLoginSuccessEvent(bool isGuest)
        {
            // The user's level is read directly, so a user must be loaded before this call, even
            // though GetUserChipGemLevel itself tolerates a missing user.
            int level = UserModel.user.level;
            // The second field is "guest" or "facebook" depending on isGuest. The third and fourth
            // fields are left null.
            Wellezo.Dravalin.Services.Track.Taxonomy taxonomy = new Wellezo.Dravalin.Services.Track.Taxonomy("success",
                isGuest ? "guest" : "facebook", null, null, GetUserChipGemLevel());
            ZTrackManager.SendLoginEvent(level, taxonomy);
        }

        public void SendNotificationEvent(string type, string unique_id)
        {
            Wellezo.Dravalin.Services.Track.Taxonomy taxonomy =
                new Wellezo.Dravalin.Services.Track.Taxonomy(null, "receive", type, null, GetUserChipGemLevel());
            ZTrackManager.SendNotificationEvent(taxonomy, unique_id);
        }
        
        public void SendPlayNowEvent()
        {
            Wellezo.Dravalin.Services.Track.Taxonomy taxonomy =
                new Wellezo.Dravalin.Services.Track.Taxonomy("play_now", GetRoomName(), string.Empty, GetGameType(), GetUserChipGemLevel());
            // The table bet is a long truncated to int for the click value, and it is 0 when there
            // is no table info.
            long value = GetGameBet();
            ZTrackManager.SendClickEvent((int)value, taxonomy);
        }
    }
}
