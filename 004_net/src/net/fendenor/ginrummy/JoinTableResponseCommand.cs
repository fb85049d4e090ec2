/*
 * Handles the server's answer to joining a table. On failure it clears didPressPlayNow and shows
 * an error popup. On success with a negative position the user would only spectate, so it asks to
 * leave the table and shows a notification naming the friend and the opponent. Otherwise it resets
 * the game model and fills it from the response, restores time bonus and win streak state for a
 * reconnected game, and sends analytics and tracking events. JoinTableSignal is dispatched last.
 */
using net.fendenor.ginrummy.signals;
using strange.extensions.command.impl;
using UnityEngine;
using Wellezo.GinRummyPlus.Analytics;

namespace net.fendenor.ginrummy
{
    public class JoinTableResponseCommand : Command
    {
        [Inject]
        public JoinTableResponse joinTableResponse { get; set; }

        [Inject]
        public JoinTableSignal joinTableSignal { get; set; }

        [Inject]
        public LeaveTableRequestSignal leaveTableRequestSignal { get; set; }

        [Inject]
        public UserModel userModel { get; set; }

        [Inject]
        public GameModel gameModel { get; set; }

        [Inject]
        public IPopupManager popupManager { get; set; }

        [Inject]
        public ITimeBonusManager timeBonusManager { get; set; }

        [Inject]
        public INotificationManager notificationManager { get; set; }

        [Inject]
        public LoadingWidgetController LoadingWidgetController { get; set; }

        [Inject]
        public LobbyModel lobbyModel { get; set; }

        [Inject]
        public FeaturesAnalytics featuresAnalytics { get; set; }

        [Inject]
        public ZTrackHelper ZTrackHelper { get; set; }

        override public void Execute()
        {
            // The widget is hidden first on both outcomes.
            LoadingWidgetController.HideLoadingWidget();

            if (joinTableResponse.isSuccess())
            {
                JoinTableSuccess();
            }
            else
            {
                JoinTableError();
            }
        }

        private void JoinTableError()
        {
            lobbyModel.didPressPlayNow = false;
            ShowInfoPopup("Can not join table!");
        }

        private void JoinTableSuccess()
        {
            // Spectators are stored before the position check, so they are kept even on the
            // spectator path.
            gameModel.spectators = joinTableResponse.spectators;

            if (joinTableResponse.position < 0)
            {
                HandleSpectator();
                return;
            }

            // A private standard table joined at position 0 is reported as a "create" feature
            // event.
            if (joinTableResponse.tableInfo.isPrivate && joinTableResponse.position == 0 && joinTableResponse.tableInfo.IsStandard)
            {
                featuresAnalytics.SendFeaturePrivateTableEvent("create", joinTableResponse);
            }

            userModel.user.position = joinTableResponse.position;
            // A stage of 0 leaves the time bonus manager untouched, and a null manager skips this
            // step.
            if (timeBonusManager != null && joinTableResponse.timeBonusStage != 0)
            {
                timeBonusManager.SetCurrentTime(joinTableResponse.timeBonusStage, joinTableResponse.timeBonusRemainingTime);
            }
            // Reset runs before the fields below are assigned, so it cannot wipe them. The earlier
            // opponent and the end-of-game and round results are then cleared explicitly.
            gameModel.Reset();
            gameModel.roomId = joinTableResponse.roomId;
            gameModel.players = joinTableResponse.players;
            gameModel.TableInfo = joinTableResponse.tableInfo;
            gameModel.previouslyPlayedOpponent = null;
            gameModel.endGameResponse = null;
            gameModel.roundFinishResponse = null;
            gameModel.UpdateGameModelWithOngoingGame(joinTableResponse.game);
            if (gameModel.reconnectedGame)
            {
                // For a reconnected game the countdown restarts from the current local time, and
                // the win streak data comes from the response.
                timeBonusManager.StartCountdown(System.DateTime.Now);

                gameModel.WinStreakData = joinTableResponse.winLoseInfo;
                
            }

            // This runs after WinStreakData is set for a reconnect, so the update sees the
            // restored data.
            if (gameModel.IsGameEligibleForWinStreak)
            {
                gameModel.UpdateWinLoseInfos(userModel.user, gameModel.Opponent);
            }

            // The play-now event is sent only when the join began from the play-now path flagged
            // on the lobby model.
            if (lobbyModel.didPressPlayNow)
            {
                ZTrackHelper.SendPlayNowEvent();
            }
            
            // The signal is dispatched only after the model is fully updated.
            joinTableSignal.Dispatch();
        }

        private void HandleSpectator()
        {
            // lastJoinedFriendId picks the friend whose table was joined, and the friend's name is
            // looked up in the players and then the spectators.
            string playerName = GetPlayerNameFromResponse(joinTableResponse, gameModel.lastJoinedFriendId);
            string gameType = Table.GetGameType(joinTableResponse.tableInfo.gameType).ToString();
            string opponentName = GetOpponentName(joinTableResponse, gameModel.lastJoinedFriendId);
            string notificationMessage = string.Format("{0} has started a {1} point game with {2} Therefore, you cannot join the table at this moment. Please try to join again later.", playerName, gameType, opponentName);

            // Leaving is requested before the notification is shown.
            leaveTableRequestSignal.Dispatch();
            notificationManager.ShowNotification(notificationMessage, Notification.defaultTimeout, Notification.NotificationId.Spectator);
        }

        /// <summary>
        /// Returns the short name of the first player, and failing that the first spectator, whose
        /// uid matches. Returns an empty string when none matches, which leaves a blank in the
        /// message.
        /// </summary>
        private string GetPlayerNameFromResponse(JoinTableResponse response, long friendUid)
        {
            foreach (User user in response.players)
            {
                if (user.uid == friendUid)
                {
                    return user.GetShortName();
                }
            }

            foreach (User user in response.spectators)
            {
                if (user.uid == friendUid)
                {
                    return user.GetShortName();
                }
            }

            return string.Empty;
        }

        /// <summary>
        /// Returns the first seated player whose uid differs from the friend's. With only the
        /// friend seated, it returns an empty string.
        /// </summary>
        private string GetOpponentName(JoinTableResponse response, long friendUid)
        {
            foreach (User user in response.players)
            {
                if (user.uid != friendUid)
                {
                    return user.GetShortName();
                }
            }

            return string.Empty;
        }

        /// <summary>
        /// Does nothing if the popup manager returns no info popup. Otherwise it shows the popup at
        /// once with an "ERROR!" header, the given text and an OK button.
        /// </summary>
        private void ShowInfoPopup(string errorText)
        {
            InfoPopup popup = popupManager.GetInfoPopup();
            if (popup == null)
            {
                return;
            }

            popup.Priority = PopupPriorty.ShowImmediately;
            popup.headerText.text = "ERROR!";
            popup.infoText.text = errorText;
            popup.SetButtonText("OK");
            popup.Present();
        }
    }
}
