/*
 * Defines a request whose constructor sets only the TOURNAMENT_PLAY_NOW_CANCEL command code, and a
 * command that builds a new one on every execution and passes it to the injected network service.
 */
using net.fendenor.gaminglib.network;
using net.fendenor.ginrummy.tournament;
using strange.extensions.command.impl;

namespace net.fendenor.ginrummy
{
    public class TournamentPlayNowCancelRequest : GinRummyRequest
    {
       public TournamentPlayNowCancelRequest()
       {
           command = SystemCommand.TOURNAMENT_PLAY_NOW_CANCEL;
       }
    }
    
    public class TournamentPlayNowCancelRequestCommand : Command
    {
        [Inject]
        public INetworkService NetworkService { get; set; }
        
        public override void Execute()
        {
            var request = new TournamentPlayNowCancelRequest();
            NetworkService.Send(request);
        }
    }
}
