/*
 * Strange command that, when executed, builds an empty TournamentStartRequest and sends it through
 * the injected INetworkService.
 */
using net.fendenor.gaminglib;
using net.fendenor.gaminglib.command;
using net.fendenor.gaminglib.network;
using net.fendenor.gaminglib.util;
using net.fendenor.ginrummy.tournament;
using strange.extensions.command.impl;

namespace net.fendenor.ginrummy.commands
{
    public class TournamentStartRequestCommand : Command
    {
        public override void Execute()
        {
            TournamentStartRequest request = new TournamentStartRequest();
            NetworkService.Send(request);
        }
        [Inject]
        public INetworkService NetworkService { set; get; }
    }
}
