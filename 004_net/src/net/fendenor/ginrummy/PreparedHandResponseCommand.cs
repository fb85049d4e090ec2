/*
 * Reports a prepared-hand response to analytics. It sends one event with the player's level and
 * chip count, the current game id and the prepared hand type taken from the injected response.
 */
using net.fendenor.ginrummy.analytics;
using strange.extensions.command.impl;

namespace net.fendenor.ginrummy
{
    public class PreparedHandResponseCommand : Command
    {
        [Inject]
        public PreparedHandResponse response { get; set; }
        [Inject]
        public IAnalyticsService analyticsService { get; set; }
        [Inject]
        public GameModel gameModel { get; set; }

        public override void Execute()
        {
            SendAnalyticsEvent();
        }

        private void SendAnalyticsEvent()
        {
            analyticsService.SendEvent("PreDeterminedDeck", gameModel.Player.level.ToString(), gameModel.Player.chips.ToString(), gameModel.gameId.ToString(), null , response.parameters.preparedHandType, null);
        }
    }
}
