/*
 * Builds a time-bonus request from the injected interval and sends it through the network service.
 * The interval is multiplied by 1000 first, so an injected 60 goes out as 60000.
 */
namespace net.fendenor.ginrummy
{
    using strange.extensions.command.impl;

    public class TimeBonusRequestCommand : Command
    {
        #region Inject
        [Inject]
        public uint interval { get; set; }

        [Inject]
        public net.fendenor.gaminglib.network.INetworkService networkService { get; set; }
        #endregion



        #region implemented abstract members of Command

        public override void Execute()
        {
            TimeBonusRequest timeBonusRequest = new TimeBonusRequest();
            timeBonusRequest.interval = this.interval * 1000;
            this.networkService.Send(timeBonusRequest);
        }

        #endregion


    }
}
