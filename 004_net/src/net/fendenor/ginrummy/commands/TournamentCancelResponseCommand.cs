/*
 * Handles the server's reply to a tournament cancel. A failed reply forwards its error code on the
 * tournament error signal and stops; a successful one raises the cancel signal, so each run
 * dispatches exactly one of the two signals.
 */
using net.fendenor.gaminglib.util;
using net.fendenor.ginrummy.signals;
using net.fendenor.ginrummy.tournament;
using Wellezo.GinRummyPlus.Analytics;

namespace net.fendenor.ginrummy.commands
{
    public class TournamentCancelResponseCommand : strange.extensions.command.impl.Command
    {
        [Inject]
        public TournamentCancelResponse TournamentCancelResponse { get; set; }

        [Inject]
        public TournamentCancelSignal TournamentCancelSignal { get; set; }
        
        [Inject]
        public TournamentErrorSignal TournamentErrorSignal { get; set; }

        public override void Execute()
        {
            if (TournamentCancelResponse.isSuccess() == false)
            {
                TournamentErrorSignal.Dispatch(TournamentCancelResponse.error_code);
                return;
            }

            TournamentCancelSignal.Dispatch();
        }
    }
}
