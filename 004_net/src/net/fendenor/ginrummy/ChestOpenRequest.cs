/*
 * Builds the chest open message and sends it through the network service. Sending happens when the
 * top scene is the lobby or a tournament, or when the game model holds neither an end-game nor a
 * round-finish response; otherwise an error is logged and nothing is sent.
 */
using net.fendenor.gaminglib.logger;
using net.fendenor.gaminglib.network;
using net.fendenor.ginrummy.director;
using strange.extensions.command.impl;
using System;

namespace net.fendenor.ginrummy
{
    public class ChestOpenRequest : GinRummyRequest
    {
        /// <summary>
        /// Slot of the chest to open; the chest panel cell fills it from the chest's order.
        /// </summary>
        public int chestIndex;
        public bool watchedAds;
        public bool clientCooldownEnded;

        public ChestOpenRequest()
        {
            // Sets the protocol command so the message is handled as a chest open.
            command = ProtocolConstants.ChestOpenCommand;
        }
    }

    public class ChestOpenRequestCommand : Command
    {
        [Inject]
        public ChestOpenRequest ChestOpenRequest { get; set; }

        [Inject]
        public INetworkService NetworkService { get; set; }

        [Inject]
        public GameModel GameModel { get; set; }

        [Inject]
        public IPeakLogger PeakLogger { get; set; }

        public override void Execute()
        {
            if (GinCamera.GetTopScene().IsLobby() || GinCamera.GetTopScene().IsTournament())
            {
                NetworkService.Send(ChestOpenRequest);
                return;
            }

            // Outside the lobby and tournaments, sending is allowed only while no game or round
            // result is stored.
            if (GameModel.endGameResponse == null && GameModel.roundFinishResponse == null)
			{
				NetworkService.Send(ChestOpenRequest);
				return;
			}

            PeakLogger.E("Failed to send chest open request.", (Exception)null);
        }
    }
}
