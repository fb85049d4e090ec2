/*
 * Shared constants for tournaments: status values, win types and gift types as strings, layer
 * names, and a key name. Gift type checks such as IsChip compare against the gift names here.
 * StepSize equals the 12 wins named in the header text, and HeartSize equals its 3 losses.
 */
using net.fendenor.ginrummy;

namespace net.fendenor.ginrummy.tournament
{
    public class TournamentConstants
    {
        public const int StepSize = 12;
        public const int HeartSize = 3;

        public const string StatusNotStarted = "NOTSTARTED";
        public const string StatusActive = "ACTIVE";
        public const string StatusCanceled = "CANCELED";
        public const string StatusWon = "WON";
        public const string StatusLost = "LOST";
        public const string StatusLowLevel = "LOW_LEVEL";

        public const string WinTypeKnockAndGin = "KNOCK_AND_GIN";
        public const string WinTypeOnlyGin = "ONLY_GIN";

        public const string GiftChips = "CHIPS";
        public const string GiftOther = "OTHER";
        public const string GiftBronzeChest = "BRONZE_CHEST";
        public const string GiftSilverChest = "SILVER_CHEST";
        public const string GiftGoldenChest = "GOLD_CHEST";

        public const string LayerOverlay = "Overlay";
        public const string LayerForeground = "Foreground";
        public const string LayerDefault = "Default";

        public const string TournamentFriendsShown = "TournamentFriendsShown";
    }
}
