/*
 * Applies a server report of changed user data. When the report is about the local user, it
 * handles level-up side effects, win-streak flags, chip and gem deltas and survey prizes, and
 * copies the new values into the user model and the in-game player. When the report is about the
 * current opponent, it updates that opponent's record and win-streak recovery flag. Reports about
 * anyone else only reach the final signal, which is dispatched in every case with the response.
 */
using System;
using strange.extensions.command.impl;
using net.fendenor.ginrummy.signals;
using net.fendenor.ginrummy.analytics;
using net.fendenor.ginrummy.campaign;

namespace net.fendenor.ginrummy {
  public class UserInfoChangeResponseCommand : Command {

    #region Injections
    [Inject] public UserInfoChangeSignal userInfoChangeSignal { get; set; }
    [Inject] public UpdateProfileViewSignal updateProfileViewSignal { get; set; }
    [Inject] public UserInfoChangeResponse userInfoChangeResponse { get; set; }
    [Inject] public UserModel userModel { get; set; }
    [Inject] public GameModel gameModel { get; set; }
    [Inject] public IAnalyticsService analyticsService { get; set; }
    [Inject] public LevelUpSignal levelUpSignal { get; set; }
    [Inject] public QuestEventRequestSignal questEventRequestSignal { get; set; }
    [Inject] public RewardedAdChipsClaimed rewardedAdChipsClaimed { get; set; }
    [Inject] public INotificationManager notificationManager { get; set; }
    [Inject] public ExclusiveOfferManager exclusiveOfferManager { get; set; }
    [Inject] public LobbyModel lobbyModel { get; set; }
    [Inject] public IZTrackManager ZTrackManager { get; set; }
    #endregion

    public override void Execute() {
      if (userModel.IsMe(userInfoChangeResponse.user.uid)) {
        if (userInfoChangeResponse.IsLevelUp) {
          ZTrackManager.SendLevelUpEvent(userInfoChangeResponse.user.level.ToString());
          // completedLevel is one below the new level, so a report of level 8 stores 7. The event
          // id is kept only when the report carries a non-zero one.
          userModel.completedLevel = userInfoChangeResponse.user.level - 1;
          if (userInfoChangeResponse.eventId != 0) {
            userModel.completedLevelEventId = userInfoChangeResponse.eventId;
          }
          SendAnalyticsEvent();
          levelUpSignal.Dispatch(userInfoChangeResponse.user.level);
          // Compares the stored old level with the new one, so it must run before UpdateUser
          // below. Crossing from below 7 to 7 or more sends one quest event request.
          if (userModel.user.level < 7 && 
              userInfoChangeResponse.user.level >= 7) {
            questEventRequestSignal.Dispatch();
          }
        }
        if (userInfoChangeResponse.IsGameEnd) {
          CheckWinStreak();
        }

        // Deltas are taken from the old model values before UpdateUser overwrites them, so 1000
        // chips before and 1500 after gives 500.
        long changeInChips = userInfoChangeResponse.user.chips - userModel.user.chips;
        long changeInGems = userInfoChangeResponse.user.gems - userModel.user.gems;

        userModel.UpdateUser(userInfoChangeResponse.user);
        // The in-game player record is patched field by field only when it is the same user, which
        // keeps its chips, level and gems in step with the user model.
        if (gameModel.Player != null && gameModel.Player.uid == userModel.user.uid) {
          User player = gameModel.Player;
          player.chips = userInfoChangeResponse.user.chips;
          player.level = userInfoChangeResponse.user.level;
          player.gems = userInfoChangeResponse.user.gems;
        }

        // Delta animations are skipped at game end while an opponent is present, and for level-up,
        // time bonus, daily bonus and tournament-table reports. Chips and gems go out as two
        // dispatches, flagged true and false.
        if (!userInfoChangeResponse.IsGameEnd || gameModel.Opponent == null) {
          if (!userInfoChangeResponse.IsLevelUp
            && !userInfoChangeResponse.IsTimeBonus
            && !userInfoChangeResponse.IsDailyBonus
            && !gameModel.IsTournamentTable) {
            updateProfileViewSignal.Dispatch(changeInChips, true);
            updateProfileViewSignal.Dispatch(changeInGems, false);
          }
        }

        if (userInfoChangeResponse.IsRewardedAd) {
          rewardedAdChipsClaimed.Dispatch(userInfoChangeResponse.place);
        }

        // Receives the chip delta, which becomes the coin amount shown in the survey message.
        CheckForSurveyPrize(changeInChips);
      } else if (gameModel.Opponent != null && gameModel.Opponent.uid.Equals(userInfoChangeResponse.user.uid)) {
        UserModel.UpdateUser(gameModel.Opponent, userInfoChangeResponse.user);
        CheckOpponentForWinStreakRecover();
      }
      userInfoChangeSignal.Dispatch(userInfoChangeResponse, true);
    }

    void CheckOpponentForWinStreakRecover() {
      if (userInfoChangeResponse.IsWinStreak && userInfoChangeResponse.user.isOnFire) {
        gameModel.DidOpponentRecoverWinStreak = true;
      }
    }

    void CheckWinStreak() {
      if (!gameModel.IsGameEligibleForWinStreak) {
        return;
      }

      // Runs only for games eligible for a win streak. A count of zero resets the last animated
      // streak; counts of 2 or more turn streak animation on, and a count of 1 turns it off.
      if (userInfoChangeResponse.user.winLoseCount == 0) {
        userModel.latestAnimatedWinStreak = 0;
      }
      userModel.ShouldAnimateWinStreak = userInfoChangeResponse.user.winLoseCount >= 2;
    }

    void SendAnalyticsEvent() {
      if (userInfoChangeResponse.user.level == 3) {
        analyticsService.TrackEvent(AnalyticsConstants.ADJUST_LEVEL_3_REACH);
      }
    }

    void CheckForSurveyPrize(long change) {
      if (!userInfoChangeResponse.IsSurveyPrize) {
        return;
      }

      // Any open custom web popup is dismissed and its reference cleared before the prize
      // notification appears.
      if (lobbyModel.customWebPopup != null) {
        lobbyModel.customWebPopup.DismissPopup();
        lobbyModel.customWebPopup = null;
      }

      string message = string.Format("Here is your bounty of {0} coins for completing the survey.", change);
      notificationManager.ShowNotification(message, Notification.defaultTimeout, Notification.NotificationId.SurveyPrize);

      exclusiveOfferManager.RemoveOfferWithCampaignName(Campaign.Type.custom_webview.ToString());
    }
  }
}
