/*
 * Handles the tournament friend reply. A failed reply dispatches its error code and leaves the
 * model's friends unchanged; a successful one replaces the stored friends and then signals
 * listeners to show them.
 */
using net.fendenor.ginrummy.signals;
using strange.extensions.command.impl;

namespace net.fendenor.ginrummy.tournament
{
    public class TournamentFriendResponseCommand : Command
    {
        [Inject] public TournamentFriendResponse TournamentFriendResponse { get; set; }
        [Inject] public TournamentModel          TournamentModel          { get; set; }
        [Inject] public TournamentErrorSignal    TournamentErrorSignal    { get; set; }
        [Inject] public TournamentFriendSignal   TournamentFriendSignal   { get; set; }

        public override void Execute()
        {
            if (!TournamentFriendResponse.isSuccess())
            {
                TournamentErrorSignal.Dispatch(TournamentFriendResponse.error_code);
                return;
            }

            // The signal fires after the array is stored, so listeners read the new data.
            TournamentModel.Friends = TournamentFriendResponse.friendInfo;
            TournamentFriendSignal.Dispatch();
        }
    }
}
