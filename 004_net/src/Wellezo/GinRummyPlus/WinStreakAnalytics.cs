/*
 * Reports the win-streak recover offer's analytics events: seen, clicked, succeeded and failed.
 * Each Send method builds a Taxonomy from three parts: the location name, an action word with two
 * optional detail fields, and a chips:gems:level string. It then reads the win count and gem cost
 * from UserModel.winStreakShowRecoverResponse and passes all three to the track manager. That
 * response and both injected properties must be set before any Send call, since the helpers read
 * them directly.
 */
using System.Text;
using Wellezo.Dravalin.Services.Track;

namespace Wellezo.GinRummyPlus
{
    public class WinStreakAnalytics
    {
        public enum Location
        {
            Table,
            Lobby
        }

        public struct RecoverAnalyticsDataContainer
        {
            public Location location;

            public RecoverAnalyticsDataContainer(Location location)
            {
                this.location = location;
            }
        }

        private const string ErrorString = "-";
        private const string Delimiter = ":";
        /// <summary>
        /// Reused by every GetChipGemLevelFormatted call; its Length is reset first so earlier text
        /// doesn't carry over.
        /// </summary>
        private readonly StringBuilder StringBuilder = new StringBuilder();

        [Inject]
        public net.fendenor.ginrummy.IZTrackManager ZTrackManager { get; set; }

        [Inject]
        public net.fendenor.ginrummy.UserModel UserModel { get; set; }

        private int GetWinCount()
        {
            return UserModel.winStreakShowRecoverResponse.winsCount;
        }

        private string GetGemCost()
        {
            // With 25 gems to continue this yields "25:gem".
            return UserModel.winStreakShowRecoverResponse.gemsToContinue + ":gem";
        }

        public void SendRecoverSeenEvent(RecoverAnalyticsDataContainer analyticsDataContainer)
        {
            var taxonomy = new Taxonomy(analyticsDataContainer.location.ToString(), "see", string.Empty, string.Empty, GetChipGemLevelFormatted());
            int winCount = GetWinCount();
            string gemCost = GetGemCost();
            ZTrackManager.SendWinStreakRecoverEvent(winCount, taxonomy, gemCost);
        }

        public void SendRecoverClickedEvent(RecoverAnalyticsDataContainer analyticsDataContainer, bool didPressAccept)
        {
            // The third taxonomy field records the choice: "accept" when didPressAccept is true,
            // otherwise "reject".
            var taxonomy = new Taxonomy(analyticsDataContainer.location.ToString(), "click", didPressAccept ? "accept" : "reject", string.Empty, GetChipGemLevelFormatted());
            int winCount = GetWinCount();
            string gemCost = GetGemCost();
            ZTrackManager.SendWinStreakRecoverEvent(winCount, taxonomy, gemCost);
        }

        public void SendRecoverSuccessEvent(RecoverAnalyticsDataContainer analyticsDataContainer, bool withPurchase)
        {
            // The fourth field is "with_purchase" only when withPurchase is true, otherwise empty.
            var taxonomy = new Taxonomy(analyticsDataContainer.location.ToString(), "success", string.Empty, withPurchase ? "with_purchase" : string.Empty, GetChipGemLevelFormatted());
            int winCount = GetWinCount();
            string gemCost = GetGemCost();
            ZTrackManager.SendWinStreakRecoverEvent(winCount, taxonomy, gemCost);
        }

        public void SendRecoverFailEvent(RecoverAnalyticsDataContainer analyticsDataContainer, string reason)
        {
            // The caller's reason goes into the fourth field unchanged.
            var taxonomy = new Taxonomy(analyticsDataContainer.location.ToString(), "fail", string.Empty, reason, GetChipGemLevelFormatted());
            int winCount = GetWinCount();
            string gemCost = GetGemCost();
            ZTrackManager.SendWinStreakRecoverEvent(winCount, taxonomy, gemCost);
        }

        private string GetChipGemLevelFormatted()
        {
            // Stays "-" when there is no user, so the event is still sent with that placeholder in
            // the level slot.
            string analyticsString = ErrorString;

            if (UserModel.user != null)
            {
                StringBuilder.Length = 0;
                // Format index 0 is the delimiter, so chips 1500, gems 20 and level 7 give
                // "1500:20:7".
                analyticsString = StringBuilder.AppendFormat("{1}{0}{2}{0}{3}", Delimiter, UserModel.user.chips, UserModel.user.gems, UserModel.user.level).ToString();
            }

            return analyticsString;
        }
    }
}
