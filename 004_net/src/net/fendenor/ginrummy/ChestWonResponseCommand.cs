/*
 * Handles a won-chest message. On success it adds the chest to the chest model as unclaimed,
 * flagged claimable according to its status, and sends a chest win analytics event. A tournament
 * chest also sends a gift-win event with type and level joined, and stores the derived gift for
 * the tournament's current step. Failed responses change nothing.
 */
using net.fendenor.ginrummy.tournament;
using strange.extensions.command.impl;
using Wellezo.GinRummyPlus.Analytics;

namespace net.fendenor.ginrummy
{
    public class ChestWonResponse : GinRummyResponse
    {
        public UserChest chest;
        public string status;
        public int gameId;
        private const string ClaimableStatus = "THIS_GAME_COUNTS";

        /// <summary>
        /// Claimable only on an exact, case-sensitive match with the constant. Because Equals is
        /// called on the constant, a null or any other status gives false.
        /// </summary>
        public bool CanBeClaimed
        {
            get { return ClaimableStatus.Equals(status); }
        }
    }

    public class ChestWonResponseCommand : Command
    {
        [Inject]
        public ChestWonResponse ChestWonResponse { get; set; }

        [Inject]
        public ChestModel ChestModel { get; set; }
        
        [Inject]
        public TournamentModel TournamentModel { get; set; }

        [Inject]
        public ChestAnalytics ChestAnalytics { get; set; }
        
        [Inject]
        public TournamentAnalytics TournamentAnalytics { get; set; }

        public override void Execute()
        {
            if (ChestWonResponse.isSuccess())
            {
                ChestModel.AddUnclaimedChest(new UnclaimedChest(ChestWonResponse.chest, ChestWonResponse.CanBeClaimed, ChestWonResponse.gameId));
                if (ChestWonResponse.chest.isTournament)         
                {
                    TournamentAnalytics.SendGiftWinEvent(GetChestFormatted(ChestWonResponse.chest.chestType, ChestWonResponse.chest.level));
                    var claimedGift = TournamentClaimedGift.GetChestGift(ChestWonResponse.chest, TournamentModel.CurrentStep);
                    TournamentModel.ClaimedGift = claimedGift;
                }
                ChestAnalytics.SendChestWinEvent(ChestWonResponse);
            }
        }

        private string GetChestFormatted(string chestType, int chestLevel)
        {
            // For example, chestType "silver" with level 2 gives "silver-2".
            return string.Format("{0}-{1}", chestType, chestLevel);
        }
    }
}
