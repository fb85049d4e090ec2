/*
 * Routes the server's reply to a play-now cancel. On success it dispatches the cancel signal, and
 * on failure it dispatches the error signal with the reply's error code, so exactly one of the two
 * fires each time the command runs.
 */
using strange.extensions.command.impl;
using net.fendenor.ginrummy.signals;

namespace net.fendenor.ginrummy.tournament
{
    public class TournamentPlayNowCancelResponseCommand : Command
    {
        [Inject]
        public TournamentPlayNowCancelResponse TournamentPlayNowCancelResponse { get; set; }

        [Inject]
        public TournamentPlayNowCancelSignal TournamentPlayNowCancelSignal { get; set; }

        [Inject]
        public TournamentErrorSignal TournamentErrorSignal { get; set; }

        public override void Execute()
        {
            if (TournamentPlayNowCancelResponse.isSuccess())
            {
                TournamentPlayNowCancelSignal.Dispatch();
            }
            else
            {
                TournamentErrorSignal.Dispatch(TournamentPlayNowCancelResponse.error_code);
            }
        }
    }
}
