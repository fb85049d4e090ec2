/*
 * Handles a user profile reply in one of three ways. An automatic reply silently refreshes the
 * local user or the current opponent, then asks the profile view to refresh. A reply about the
 * local user stores its statistics and opens the profile popup, unless the statistics were
 * requested in the background. A reply about anyone else always opens the popup. The popup is
 * parented under the top canvas and filled with formatted stats; a gin/knock ratio bar appears
 * only for players with more than 10 round wins.
 */
using UnityEngine;
using strange.extensions.command.impl;
using net.fendenor.ginrummy.signals;
using net.fendenor.ginrummy.util;
using net.fendenor.gaminglib.util;
using TMPro;

namespace net.fendenor.ginrummy {
  public class UserProfileResponseCommand : Command {

    #region Injections
    [Inject] public UserProfileResponse userProfileResponse { get; set; }
    [Inject] public UpdateProfileViewSignal updateProfileViewSignal { get; set; }
    [Inject] public UserModel userModel { get; set; }
    [Inject] public GameModel gameModel { get; set; }
    [Inject] public IPopupManager popupManager { get; set; }
    [Inject] public PictureUtil pictureUtil { get; set; }
    #endregion

    public override void Execute() {
      if (userProfileResponse.auto) {
        UserInfoChanged();
      }
      else if (userModel.user.uid == userProfileResponse.user.uid) {
        userModel.UpdateStatistics(userProfileResponse.user);
        // didRequestUserStatistics marks a background statistics fetch. It is cleared after each
        // own-user reply, so the next such reply opens the popup again.
        if (!userModel.didRequestUserStatistics) {
          ShowUserProfilePopup();
        }
        userModel.didRequestUserStatistics = false;
      } 
      else {
        ShowUserProfilePopup();
      }
    }

    void ShowUserProfilePopup() {
      uint ginCount = userProfileResponse.user.ginCount;
      uint knockCount = userProfileResponse.user.CalculateKnockCount();
      uint loseCount = userProfileResponse.user.gameCount - userProfileResponse.user.winCount;
      loseCount = (uint)(loseCount < 0 ? 0 : loseCount);

      // memberSince is divided by 1000 to turn milliseconds into the seconds the Unix timestamp
      // helper takes; the date then prints as day / month / year.
      System.DateTime memberSince = CommonUtil.GetDateTimeFromUnixTimestamp(
          userProfileResponse.user.memberSince / 1000d);

      GameObject rootCanvasObj = GameObject.FindWithTag(GinRummyConstants.TOP_CANVAS_TAG);

      UserProfilePopup popup = popupManager.GetUserProfilePopup();
      // Passing false to SetParent keeps the popup's local position, rotation and scale, rather
      // than its world placement.
      popup.transform.SetParent(rootCanvasObj.transform, false);

      pictureUtil.RequestUserIdProfilePicture(userProfileResponse.user.uid, popup.userImage);

      popup.user = userProfileResponse.user;
      popup.nameText.text = userProfileResponse.user.name;
      popup.dateText.text = string.Format("Player since : {0} / {1} / {2}",
          memberSince.Day, memberSince.Month, memberSince.Year );
      popup.chipText.text = TextUtil.GetFormattedChipString(userProfileResponse.user.chips);
      popup.levelNameText.text = userProfileResponse.user.levelGroup;
      popup.levelText.text = userProfileResponse.user.level.ToString();
      popup.highestWinText.text = TextUtil.GetFormattedChipString(userProfileResponse.user.biggestWin);
      popup.ginKnockText.text = string.Format("{0} / {1}", ginCount, knockCount);
      popup.highestJackpotText.text = TextUtil.GetFormattedChipString(userProfileResponse.user.statistics.maxSafe);
      popup.winLostText.text = string.Format("{0} / {1}", userProfileResponse.user.winCount, loseCount);
      popup.undercutText.text = userProfileResponse.user.statistics.undercut.ToString();
      popup.jackpotText.text = userProfileResponse.user.statistics.safeWinCount.ToString();
      popup.crown.Show(userProfileResponse.user, CrownSize.Default);
      popup.flag.Show(userProfileResponse.user);

      if (userProfileResponse.user.statistics.roundWin > 10) {
        popup.ShowGinKnockRatioComponents();
        if (ginCount >= knockCount) {
          // The larger count sets the label and colour. For example, 30 gins and 10 knocks give
          // (int)(30 / 40 * 100) = 75, shown as "%75 ginner" with ginRatio 0.75. The clamp keeps
          // the number between 1 and 100.
          int ratio = (int)((float)ginCount / (ginCount + knockCount) * 100);
          ratio = Mathf.Clamp(ratio, 1, 100);
          popup.ginKnockRatioText.text = string.Format("%{0} {1}", ratio, "ginner");
          popup.ginKnockRatioText.color = Color.green;
          popup.sparkImage.color = Color.green;
          popup.ginRatio = ratio / 100f;
        }
        else {
          int ratio = (int)((float)knockCount / (ginCount + knockCount) * 100);
          ratio = Mathf.Clamp(ratio, 1, 100);
          popup.ginKnockRatioText.text = string.Format("%{0} {1}", ratio, "knocker");
          Color sparkColor = new Color(0.97f, 0.78f, 0.19f);
          popup.ginKnockRatioText.color = sparkColor;
          popup.sparkImage.color = sparkColor;
          // ginRatio always holds the gin share, so 30 knocks against 10 gins give ratio 75 and
          // ginRatio 0.25.
          popup.ginRatio = 1 - (ratio / 100f);
        }
      }
      else {
        popup.HideGinKnockRatioComponents();
      }

      popup.Present();
    }

    void UserInfoChanged() {
      if (userModel.user.uid.Equals(userProfileResponse.user.uid)) {
        userModel.UpdateUser(userProfileResponse.user);
        userModel.UpdateStatistics(userProfileResponse.user);
      }
      else if (gameModel != null && gameModel.Opponent != null && gameModel.Opponent.uid.Equals(userProfileResponse.user.uid)) {
        UserModel.UpdateUser(gameModel.Opponent, userProfileResponse.user);
      }
      // Dispatched with a zero delta, so the view refreshes without a change amount. This runs
      // even when the uid matched neither user.
      updateProfileViewSignal.Dispatch(0,true);
    }
  }
}
