/*
 * Shows the end-of-game result for two players: names, chips, level, score, crown and the game,
 * jackpot and total winnings. The caller sets LeftUser and RightUser, fills the result with
 * GamePlayed or OpponentLeft, and can attach actions to the grey and green buttons. The green
 * action runs on a button press, on the back button or when the popup times out, and is cleared
 * after it runs so it fires once. A socket disconnect dismisses the popup if it is active.
 * OnDismiss clears both actions and resets the profile pictures.
 */
using System;
using System.Collections;

using TMPro;

using strange.extensions.context.api;
using UnityEngine;
using UnityEngine.UI;

using net.fendenor.gaminglib.network;
using net.fendenor.gaminglib.util;

using net.fendenor.ginrummy.signals;
using net.fendenor.ginrummy.util;


namespace net.fendenor.ginrummy {
    public class GameEndPopup : Popup {

        [Inject] public SocketDisconnectedSignal socketDisconnectedSignal {get;set;}
        [Inject] public PictureUtil pictureUtil {get;set;}

        public PopupUser leftPopupUser;
        public PopupUser rightPopupUser;

        public TextMeshProUGUI headerText;
        public TextMeshProUGUI infoText;

        public TextMeshProUGUI gameValueText;
        public TextMeshProUGUI jackpotValueText;
        public TextMeshProUGUI totalValueText;

        User leftUser;
        User rightUser;

        /// <summary>
        /// A null value is ignored, so the previous user and the texts stay as they are.
        /// </summary>
        public User LeftUser {
            get {
                return leftUser;
            }
            set {
                if(value != null) {
                    leftPopupUser.name.text = value.name;
                    leftPopupUser.chips.text = TextUtil.GetFormattedChipString(value.chips, ",", false, true, true, false);
                    leftPopupUser.level.text = value.level.ToString();
                    leftPopupUser.score.text = value.score.ToString();
                    leftUser = value;
                }
            }
        }

        public User RightUser {
            get {
                return rightUser;
            }
            set {
                if(value != null) {
                    rightPopupUser.name.text = value.name;
                    rightPopupUser.chips.text = TextUtil.GetFormattedChipString(value.chips, ",", false, true, true, false);
                    rightPopupUser.level.text = value.level.ToString();
                    rightPopupUser.score.text = value.score.ToString();
                    rightUser = value;
                }
            }
        }

        public TextMeshProUGUI greenButtonCountdownText;
        public TextMeshProUGUI greenButtonInfoText;
        public TextMeshProUGUI greyButtonText;

        public Button greenButton;
        public Button greyButton;


        public Action greyButtonAction;
        public Action greenButtonAction;

        /// <summary>
        /// The disconnect listener is added after injection; OnDestroy removes it.
        /// </summary>
        [PostConstruct(2)]
        public void PostConstructTwo() {
            socketDisconnectedSignal.AddListener(SocketDisconnected);
        }

        protected override void OnDestroy() {
            socketDisconnectedSignal.RemoveListener(SocketDisconnected);
        }

        protected override void Awake() {
            base.Awake();
            // Both buttons start at zero scale so that ActivateAnimation can grow them in.
            greenButton.transform.localScale = Vector3.zero;
            greyButton.transform.localScale = Vector3.zero;
        }

        protected override IEnumerator ActivateAnimation() {
            // The base open is not awaited, so it runs alongside the buttons. The grey button
            // appears after componentDelayTime, then the green one.
            StartCoroutine(base.ActivateAnimation());
            yield return StartCoroutine(OpeningAnimation(greyButton.gameObject, componentOpeningTime, componentDelayTime, 1f));
            yield return StartCoroutine(OpeningAnimation(greenButton.gameObject, componentOpeningTime, 0f, 1f));
        }

        protected override IEnumerator DeactivateAnimation() {
            // Closes in the reverse order of opening, with the base close last.
            yield return StartCoroutine(ClosingAnimation(greenButton.gameObject, componentClosingTime, 0, 1f));
            yield return StartCoroutine(ClosingAnimation(greyButton.gameObject, componentClosingTime, 0, 1f));
            yield return StartCoroutine(base.DeactivateAnimation());
        }

        protected override void OnActivate() {
            audioManager.PlaySfx("Popup open", true);
            // Uses whichever users were stored through the setters before activation.
            pictureUtil.RequestUserProfilePicture (leftUser, leftPopupUser.image);
            pictureUtil.RequestUserProfilePicture (rightUser, rightPopupUser.image);
        }

        /// <summary>
        /// A timeout acts like the green button's action but does not call Dismiss here itself.
        /// </summary>
        protected override void OnTimeOut() {
            base.OnTimeOut();
            if(greenButtonAction != null) {
                greenButtonAction();
                greenButtonAction = null;
            }
        }
        
        protected override void OnDismiss() {
            base.OnDismiss();
            greyButtonAction = null;
            greenButtonAction = null;

            pictureUtil.ResetProfilePicture (leftPopupUser.image);
            pictureUtil.ResetProfilePicture (rightPopupUser.image);
        }

        /// <summary>
        /// Shows the remaining time as the float's default string form.
        /// </summary>
        protected override void OnCountdown(float remainingTime) {
            greenButtonCountdownText.text = remainingTime.ToString();
        }

        private void SocketDisconnected(SocketState socketState) {
            if(gameObject.activeSelf) {
                Dismiss();
            }
        }

        /// <summary>
        /// The grey action is not cleared here. OnDismiss clears it during dismissal.
        /// </summary>
        public void GreyButtonPressed() {
            if(greyButtonAction != null) {
                greyButtonAction();
            }
            Dismiss();
        }

        public void GreenButtonPressed() {
            if(greenButtonAction != null) {
                greenButtonAction();
                greenButtonAction = null;
            }
            Dismiss();
        }

        /// <summary>
        /// Back acts like the green button.
        /// </summary>
        public override void HandleBackButton() {
            GreenButtonPressed();
        }

        /// <summary>
        /// Always shown as a win for the local player: the jackpot is 0 and the total equals the
        /// game win.
        /// </summary>
        public void OpponentLeft(GameModel gameModel, string opponentName) {
            var gameWin = CalculateGameWin(gameModel);

            headerText.text = "YOU WIN";
            infoText.text = string.Format("OPPONENT SURRENDERED DUE TO\nYOUR SPECTACULAR GIN RUMMY SKILLS", opponentName);
            jackpotValueText.text = "0";
            gameValueText.text = gameWin.ToString();
            totalValueText.text = gameWin.ToString();

            leftPopupUser.crownImage.gameObject.SetActive(true);
            rightPopupUser.crownImage.gameObject.SetActive(false);
        }

        /// <summary>
        /// The local player wins when the response's winner matches the user's uid as a string. The
        /// jackpot counts only on a win with winSafe set. For example, bet 100, AmountToSafeChips
        /// 10 and safeChips 50 give 180 + 50 = 230; a loss shows 0 everywhere.
        /// </summary>
        public void GamePlayed(EndGameResponse response, UserModel userModel, GameModel gameModel, string opponentName) {
            bool isMyWin = response.winner.Equals(userModel.user.uid.ToString());

            string YouBeatString = string.Format("CONGRATS! YOU BEAT {0}", opponentName);
            string YouLostString = string.Format("WHAT A TOUGH BREAK! {0} JUST\nSLIPPED THROUGH YOUR FINGERS...", opponentName);

            int jackpot = isMyWin ? (response.winSafe ? gameModel.safeChips : 0) : 0;
            long winnings = isMyWin ? CalculateGameWin(gameModel) : 0;
            long total = winnings + jackpot;

            headerText.text = isMyWin ? "YOU WIN" : "YOU LOST";
            infoText.text = isMyWin ? YouBeatString : YouLostString;
            jackpotValueText.text = jackpot.ToString();
            gameValueText.text = winnings.ToString();
            totalValueText.text = total.ToString();

            // The crown goes to the left user on a win and to the right user otherwise.
            leftPopupUser.crownImage.gameObject.SetActive(isMyWin);
            rightPopupUser.crownImage.gameObject.SetActive(!isMyWin);
        }

        /// <summary>
        /// Twice the bet minus twice the safe-chip amount, for example 100 and 10 give 200 - 20 =
        /// 180.
        /// </summary>
        private long CalculateGameWin(GameModel gameModel) {
            return (gameModel.TableInfo.bet * 2) - (gameModel.TableInfo.AmountToSafeChips * 2);
        }
    }
}
