/*
 * Handles a user-joined message. Only entries flagged as players are added to the game model's
 * player list and get the join sound effect. The join signal is dispatched for every message,
 * whether or not the entry is a player.
 */
using strange.extensions.command.impl;
using net.fendenor.gaminglib.http;
using net.fendenor.ginrummy.signals;
using net.fendenor.gaminglib.audio;

namespace net.fendenor.ginrummy {
    public class UserJoinedResponseCommand : Command {

        #region Injections
        [Inject] public UserJoinedResponse userJoinedResponse { get; set; }
        [Inject] public UserJoinedSignal userJoinedSignal { get; set; }
        [Inject] public GameModel gameModel { get; set; }
        [Inject] public IHttpClient httpClient { get; set; }
        [Inject] public IAudioManager audioManager { get; set; }
        [Inject] public INotificationManager notificationManager { get; set; }
        #endregion

        public override void Execute() {
            if (userJoinedResponse.player.IsPlayer) {
                gameModel.players.Add(userJoinedResponse.player);
                audioManager.PlaySfx("User joined", true);
            }
            // Dispatched after the list update, so listeners already see the new player.
            userJoinedSignal.Dispatch(userJoinedResponse);
        }
    }
}
