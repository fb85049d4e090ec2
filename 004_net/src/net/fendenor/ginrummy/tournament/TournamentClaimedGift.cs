/*
 * Gift-claim reply holding what the player received, plus two factories that build gift objects
 * locally. One factory sets only a chip amount; the other marks a chest for a given step and takes
 * its type from the chest's tier.
 */
using net.fendenor.ginrummy;
using net.fendenor.ginrummy.tournament;

namespace net.fendenor.ginrummy.tournament
{
    [System.Serializable]
    public class TournamentClaimedGift : GinRummyResponse
    {
        public bool isChest;
        public long chips;
        public int gems;
        public int lives;
        public bool getsPrivateTable;
        public long xp;
        public string type;
        public int step;

        /// <summary>
        /// Both type checks throw if type is null, as it is in gifts made by GetChipGift, which
        /// never set it.
        /// </summary>
        public bool IsChip() {
            return type.Equals(TournamentConstants.GiftChips);
        }

        public bool IsGiftBox() {
            return type.Equals(TournamentConstants.GiftOther);
        }

        public static TournamentClaimedGift GetChipGift(long chipAmount)
        {
            return new TournamentClaimedGift {chips = chipAmount};
        }

        public static TournamentClaimedGift GetChestGift(UserChest chest, int step)
        {
            var tournamentClaimedGift = new TournamentClaimedGift
            {
                isChest = true, step = step
            };
            // Bronze is the fallback: any chest type other than "SILVER" or "GOLD", including
            // null, maps to the bronze gift.
            var chestType = TournamentConstants.GiftBronzeChest;
            if (chest.chestType == "SILVER") chestType = TournamentConstants.GiftSilverChest;
            else if (chest.chestType == "GOLD") chestType = TournamentConstants.GiftGoldenChest;
            tournamentClaimedGift.type = chestType;
            return tournamentClaimedGift;
        }
    }
}
