/*
 * Handles a tournament start response along one of two exclusive paths. On failure it dispatches
 * the error code on the error signal, reports that code to analytics as a join failure, and
 * returns without touching the model. On success it first writes the response's tournament info
 * into the model, then dispatches the start signal with the whole response, and only after that
 * records a join success event.
 */
using net.fendenor.ginrummy.signals;
using net.fendenor.ginrummy.tournament;
using strange.extensions.command.impl;
using Wellezo.GinRummyPlus.Analytics;

namespace net.fendenor.ginrummy.commands
{
    public class TournamentStartResponseCommand : Command
    {
        [Inject]
        public TournamentStartResponse TournamentStartResponse { get; set; }
        
        [Inject]
        public TournamentStartSignal TournamentStartSignal { get; set; }

        [Inject]
        public TournamentModel TournamentModel { get; set; }

        [Inject]
        public TournamentErrorSignal TournamentErrorSignal { get; set; }

        [Inject]
        public TournamentAnalytics TournamentAnalytics { get; set; }

        public override void Execute()
        {
            if (!TournamentStartResponse.isSuccess())
            {
                TournamentErrorSignal.Dispatch(TournamentStartResponse.error_code);
                TournamentAnalytics.SendJoinFailEvent(TournamentStartResponse.error_code);
                return;
            }
            
            TournamentModel.UpdateUserInfo(TournamentStartResponse.tournamentInfo);
            
            TournamentStartSignal.Dispatch(TournamentStartResponse);
            
            TournamentAnalytics.SendJoinSuccessEvent();
        }
    }
}
