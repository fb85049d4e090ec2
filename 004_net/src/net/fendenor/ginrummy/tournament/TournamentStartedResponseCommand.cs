/*
 * Handles a TournamentStartedResponse: on success, its tournament details are copied into the
 * shared TournamentModel; a failed response leaves the model untouched.
 */
using strange.extensions.command.impl;

namespace net.fendenor.ginrummy.tournament {

    public class TournamentStartedResponseCommand : Command {

        [Inject]
        public TournamentStartedResponse TournamentStartedResponse { get; set; }

        [Inject]
        public TournamentModel TournamentModel { get; set; }

        public override void Execute() {
            if (this.TournamentStartedResponse.isSuccess()) {
                this.TournamentModel.UpdateTournamentDetails(this.TournamentStartedResponse.tournament);
            }
        }

    }
}
