/*
 * Applies a tournament info reply. On failure its error code goes to the tournament error signal
 * and nothing else happens. On success the user's tournament info is stored in the model before
 * the info signal fires, so listeners read an up-to-date model.
 */
using net.fendenor.ginrummy.signals;
using net.fendenor.ginrummy.tournament;

namespace net.fendenor.ginrummy.commands
{
    public class TournamentInfoResponseCommand : strange.extensions.command.impl.Command
    {
        [Inject]
        public TournamentInfoResponse TournamentInfoResponse { get; set; }

        [Inject]
        public TournamentInfoSignal TournamentInfoSignal { get; set; }
        
        [Inject]
        public TournamentModel TournamentModel { get; set; }
        
        [Inject]
        public TournamentErrorSignal TournamentErrorSignal { get; set; }

        public override void Execute()
        {
            if (TournamentInfoResponse.isSuccess() == false)
            {
                TournamentErrorSignal.Dispatch(TournamentInfoResponse.error_code);
                return;
            }

            TournamentModel.UpdateUserInfo(TournamentInfoResponse.tournamentInfo);
            
            TournamentInfoSignal.Dispatch(TournamentInfoResponse);
        }
    }
}
