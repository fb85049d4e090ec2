/*
 * Handles a user leaving the table, and does nothing at all while the local user is a spectator. A
 * departing player is kept as the previous opponent, removed from the game model, and has the chat
 * and win-streak recovery flags cleared. A notification appears only during a game in progress
 * outside tournaments. At an idle, private, non-tournament table left without an opponent, the
 * user in position 0 requests invitable users, while any other position closes open popups and
 * leaves the table. The leave signal goes out last.
 */
using strange.extensions.command.impl;
using net.fendenor.ginrummy.signals;

namespace net.fendenor.ginrummy {
  public class UserLeftResponseCommand : Command {

    #region Injections
    [Inject] public UserLeftResponse userLeftResponse { get; set; }
    [Inject] public UserLeftSignal userLeftSignal { get; set; }
    [Inject] public GameModel gameModel { get; set; }
    [Inject] public UserModel userModel { get; set; }
    [Inject] public INotificationManager notificationManager { get; set; }
    [Inject] public LeaveTableRequestSignal leaveTableRequestSignal { get; set; }
    [Inject] public IPopupManager popupManager { get; set; }
    [Inject] public InvitableUserListRequestSignal invitableUserListRequestSignal { get; set; }
    #endregion

    public override void Execute() {
      if (userModel.user.IsSpectator) {
        return;
      }
      
      if (userLeftResponse.player.IsPlayer) {
        // Read before RemovePlayer so the departing opponent is still recorded.
        gameModel.previouslyPlayedOpponent = gameModel.Opponent;
        gameModel.RemovePlayer(userLeftResponse.player.uid);
        gameModel.chatMessageReceived = false;
        gameModel.DidOpponentRecoverWinStreak = false;
      }

      if (userLeftResponse.player.IsPlayer && gameModel.roundFinishResponse != null && 
          gameModel.IsGameInProgress() && !gameModel.IsTournamentTable) {
        ShowNotification();
      }

      if (!gameModel.IsTournamentTable && !gameModel.IsGameInProgress() && gameModel.TableInfo.isPrivate && gameModel.Opponent == null) {
        if (userModel.user.position == 0) {
          invitableUserListRequestSignal.Dispatch();
        }
        else {
          if (popupManager.ActivePopupCount > 0) {
            popupManager.CloseAllPopups();
          }
          leaveTableRequestSignal.Dispatch();
        }
      }

      userLeftSignal.Dispatch(userLeftResponse);
    }

    /// <summary>
    /// Builds a notification with a 5 timeout that names the player, so a player named X gives "X
    /// just left the table.".
    /// </summary>
    void ShowNotification() {
      Notification notification = new Notification();
      notification.message = string.Format("{0} {1}", userLeftResponse.player.name, "just left the table.");
      notification.id = Notification.NotificationId.UserJoinedLeft;
      notification.timeout = 5;
      notification.user = userLeftResponse.player;
      notificationManager.ShowNotification(notification);
    }
  }
}
