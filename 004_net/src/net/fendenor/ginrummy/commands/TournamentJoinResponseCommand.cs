/*
 * Handles a join response. On failure it dispatches the response's error code on the error signal
 * and returns, so the model is left unchanged. On success it copies the user's tournament info and
 * the tournament details into the model before it dispatches the join signal, so listeners read
 * model data that is already updated.
 */
using net.fendenor.ginrummy.signals;
using net.fendenor.ginrummy.tournament;
using strange.extensions.command.impl;

namespace net.fendenor.ginrummy.commands
{
   public class TournamentJoinResponseCommand : Command
   {
      [Inject]
      public TournamentJoinResponse TournamentJoinResponse { get; set; }

      [Inject]
      public TournamentJoinSignal TournamentJoinSignal { get; set; }

      [Inject]
      public TournamentModel TournamentModel { get; set; }

      [Inject]
      public TournamentErrorSignal TournamentErrorSignal { get; set; }

      public override void Execute()
      {
         if (!TournamentJoinResponse.isSuccess())
         {
            TournamentErrorSignal.Dispatch(TournamentJoinResponse.error_code);
            return;
         }

         TournamentModel.UpdateUserInfo(TournamentJoinResponse.userTournamentInfo);
         TournamentModel.UpdateTournamentDetails(TournamentJoinResponse.tournament);
         
         TournamentJoinSignal.Dispatch();
      }
   }
}
