/*
 * Builds the outgoing play-now request, whose only content is the command code set in the
 * constructor.
 */
using net.fendenor.gaminglib.network;
using strange.extensions.command.impl;

namespace net.fendenor.ginrummy.tournament
{
    public class TournamentPlayRequest : GinRummyRequest
    {
        public TournamentPlayRequest()
        {
            command = ProtocolConstants.TournamentPlayNowCommand;
        }
    }
}
