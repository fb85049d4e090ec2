/*
 * Turns the server's play-now reply into a signal: a failed reply sends its error code on the
 * tournament error signal, and a successful one fires the play-now signal, which has no payload.
 */
using net.fendenor.ginrummy.tournament;
using net.fendenor.ginrummy.signals;
using strange.extensions.command.impl;

namespace net.fendenor.ginrummy.commands
{
    public class TournamentPlayNowResponseCommand : Command
    {
        [Inject]
        public TournamentPlayNowResponse TournamentPlayNowResponse { get; set; }

        [Inject]
        public TournamentErrorSignal TournamentErrorSignal { get; set; }

        [Inject]
        public TournamentPlayNowSignal TournamentPlayNowSignal { get; set; }

        public override void Execute()
        {
            if (!TournamentPlayNowResponse.isSuccess())
            {
                TournamentErrorSignal.Dispatch(TournamentPlayNowResponse.error_code);
                // Returning here keeps a failed reply from also firing the play-now signal.
                return;
            }

            TournamentPlayNowSignal.Dispatch();
        }
    }
}
