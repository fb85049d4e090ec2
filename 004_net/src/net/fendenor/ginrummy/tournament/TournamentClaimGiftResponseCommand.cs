/*
 * Handles a gift-claim reply. A failed reply sends its error code on the tournament error signal
 * and stops. A successful one is stored as the model's claimed gift before the claim signal
 * carries the same object, so signal listeners and model readers see the same gift.
 */
using net.fendenor.gaminglib.util;
using net.fendenor.ginrummy.signals;
using Wellezo.GinRummyPlus.Analytics;

namespace net.fendenor.ginrummy.tournament
{
    public class TournamentClaimGiftResponseCommand : strange.extensions.command.impl.Command
    {
        [Inject]
        public TournamentClaimedGift TournamentClaimedGift { get; set; }

        [Inject]
        public TournamentModel TournamentModel { get; set; }
        
        [Inject]
        public TournamentErrorSignal TournamentErrorSignal { get; set; }
        
        [Inject]
        public TournamentClaimGiftSignal TournamentClaimGiftSignal { get; set; }
        
        public override void Execute()
        {
            if (TournamentClaimedGift.isSuccess() == false)
            {
                TournamentErrorSignal.Dispatch(TournamentClaimedGift.error_code);
                return;
            }

            TournamentModel.ClaimedGift = TournamentClaimedGift;
            
            TournamentClaimGiftSignal.Dispatch(TournamentClaimedGift);
        }
    }
}
