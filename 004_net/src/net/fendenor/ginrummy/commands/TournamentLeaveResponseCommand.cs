/*
 * Handles a leave response by dispatching the response's error code on the error signal when it
 * failed, or the leave signal when it succeeded. The early return keeps the two outcomes
 * exclusive. The injected GameModel is neither read nor written here.
 */
using net.fendenor.ginrummy.signals;
using net.fendenor.ginrummy.tournament;
using strange.extensions.command.impl;

namespace net.fendenor.ginrummy.commands
{
    public class TournamentLeaveResponseCommand : Command
    {

        [Inject]
        public TournamentLeaveResponse TournamentLeaveResponse { get; set; }

        [Inject]
        public TournamentLeaveSignal TournamentLeaveSignal { get; set; }

        [Inject]
        public GameModel GameModel { get; set; }

        [Inject]
        public TournamentErrorSignal TournamentErrorSignal { get; set; }

        public override void Execute()
        {
            if (!TournamentLeaveResponse.isSuccess())
            {
                TournamentErrorSignal.Dispatch(TournamentLeaveResponse.error_code);
                return;
            }

            TournamentLeaveSignal.Dispatch();
        }
    }
}
