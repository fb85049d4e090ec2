/*
 * Handles a player's request to leave the current table, either sending a LeaveTableRequest at
 * once or first showing a Yes/No confirmation whose Yes button sends it. Spectators and players
 * with nothing at stake leave directly, while tournament games and tables with jackpot chips at
 * stake ask first. Sending starts a 10-second timer, shows a loading widget and subscribes to
 * LeaveTableResponseSignal. The subscription and the widget are torn down when the response
 * arrives or when the timer expires.
 */
using UnityEngine;

using net.fendenor.gaminglib;
using net.fendenor.gaminglib.network;
using net.fendenor.gaminglib.util;

using net.fendenor.ginrummy.signals;

namespace net.fendenor.ginrummy
{
    public class LeaveTableRequestCommand : RetainedSocketCommand
    {
        [Inject]
        public INetworkService networkService { get; set; }

        [Inject]
        public GameModel gameModel { get; set; }

        [Inject]
        public IPopupManager popupManager { get; set; }

        [Inject]
        public LoadingWidgetController loadingWidgetController { get; set; }

        [Inject]
        public ShowGameStartPopupSignal showGameStartPopupSignal { get; set; }

        [Inject]
        public UserModel userModel { get; set; }

        [Inject]
        public LeaveTableResponseSignal LeaveTableResponseSignal { get; set; }

        /// <summary>
        /// Dispatched from the stateful popup's No button when the meld scene is on top.
        /// </summary>
        [Inject]
        public LeaveConfirmPopupNoButtonPressedSignal LeaveConfirmPopupNoButtonPressedSignal { get; set; }

        public LeaveTableRequestCommand() { }

        public override void Execute() {
            // Spectators leave without any confirmation. Matching is by uid against the local
            // user, and the method returns at the first match.
            foreach (User spectator in gameModel.spectators) {
                if (spectator.uid ==  this.userModel.user.uid) {
                    SendRequest();
                    return;
                }
            }

            // During a running tournament game, a plain confirm popup replaces the jackpot one,
            // and nothing is sent until the player presses Yes.
            if (gameModel.IsTournamentTable && gameModel.IsGameInProgress()) {
                Popup confirmPopup = GetTournamentConfirmPopup();
                confirmPopup.Present();
                return;
            }

            // isPrivateOwnerNotPlayed holds on a private table where the local user is not at
            // position 0 and no opponent is seated. Unless it holds, the confirmation appears only
            // when jackpot chips are at stake (safeChips non-zero) and a game has already started
            // at this table; in every other case the else branch sends directly.
            bool isPrivateOwnerNotPlayed = gameModel.TableInfo != null && gameModel.TableInfo.isPrivate && userModel.user.position != 0 && gameModel.Opponent == null;
            if (!isPrivateOwnerNotPlayed && gameModel.safeChips != 0 && gameModel.AnyGameStartedInThisTable()) {
                // If the player earlier chose the don't-ask-again option for this confirm state,
                // the popup is bypassed.
                if (StatefulConfirmPopup.ConfirmStateAlreadyChecked(ConfirmState.JackpotDontAskAgainState)) {
                    SendRequest();
                    return;
                }

                ConfirmPopup leaveTablePopup = popupManager.GetStatefulConfirmPopup();
                leaveTablePopup.tag = "LeaveTableConfirmPopup";
                leaveTablePopup.headerText.text = "LEAVE THE GAME";
                leaveTablePopup.infoText.text = GetLeaveInfoText();
                leaveTablePopup.noButtonText.text = "NO";
                leaveTablePopup.yesButtonText.text = "YES";
                leaveTablePopup.yesButtonAction = SendRequest;
                // No only acts when no game is in progress. It signals listeners on the meld
                // scene, dismisses the popup on the lobby, and anywhere else asks for the game
                // start popup again; during a game the handler itself does nothing.
                leaveTablePopup.noButtonAction = delegate() {
                    if (!gameModel.IsGameInProgress()) {
                        if (net.fendenor.ginrummy.director.PeakDirectorExtension.IsMeld(GinCamera.GetTopScene())) {
                            LeaveConfirmPopupNoButtonPressedSignal.Dispatch();
                        } else if (net.fendenor.ginrummy.director.PeakDirectorExtension.IsLobby(GinCamera.GetTopScene())) {
                            leaveTablePopup.Dismiss();
                        } else {
                            showGameStartPopupSignal.Dispatch();
                        }
                    }
                };
                leaveTablePopup.dismissAction = delegate() {
                    leaveTablePopup.tag = "Popup";
                };
                leaveTablePopup.Priority = PopupPriorty.ShowImmediately;
                leaveTablePopup.Present();
            } else {
                SendRequest();
            }
        }

        /// <summary>
        /// Builds the body text from two flags. Example: with safeChips 500, a streak-eligible
        /// game, winLoseCount 3 and no end-game response yet, both flags hold and the text warns
        /// about the formatted 500-chip jackpot and the streak. With safeChips 0, the generic
        /// question is returned whatever the streak.
        /// </summary>
        private string GetLeaveInfoText() {
            string leaveInfoText;
            bool isPlayerClosingToMaximumWinStreak = gameModel.IsGameEligibleForWinStreak && userModel.user.winLoseCount > 0 && gameModel.endGameResponse == null;
            bool jackpotOccurred = gameModel.safeChips != 0;

            if (isPlayerClosingToMaximumWinStreak && jackpotOccurred)
            {
                leaveInfoText = string.Format("You are close to losing your chance of hitting the Jackpot of " +
                "<color=green><size=30>{0}</color></size> coins and your\n" +
                "<color=green>WINNING STREAK</color> will be BROKEN by leaving the table.\n" +
                "Are you sure ?", TextUtil.GetFormattedChipString(gameModel.safeChips));
            }
            else if (jackpotOccurred)
            {
                leaveInfoText = string.Format("You are close to losing your chance of hitting the Jackpot of " +
                "<color=green><size=30>{0}</color></size> coins by leaving the table.\n" +
                 "Are you sure ?", TextUtil.GetFormattedChipString(gameModel.safeChips));
            }
            else
            {
                leaveInfoText = "Are you sure you want to leave the game ?";
            }

            return leaveInfoText;
        }

        /// <summary>
        /// Builds the tournament confirmation but does not present it. Its No button only dismisses
        /// it.
        /// </summary>
        private Popup GetTournamentConfirmPopup() {
            ConfirmPopup leaveTablePopup = popupManager.GetConfirmPopup();
            leaveTablePopup.tag = "LeaveTableConfirmPopup";
            leaveTablePopup.headerText.text = "LEAVE THE GAME";
            leaveTablePopup.infoText.text = "Are you sure you want to leave the game ?";
            leaveTablePopup.noButtonText.text = "NO";
            leaveTablePopup.yesButtonText.text = "YES";
            leaveTablePopup.yesButtonAction = SendRequest;
            leaveTablePopup.noButtonAction = delegate() {
                leaveTablePopup.Dismiss();
            };
            leaveTablePopup.Priority = PopupPriorty.ShowImmediately;
            return leaveTablePopup;
        }

        /// <summary>
        /// Arms the wait for the answer before sending. Both the timer and the loading widget use
        /// 10 seconds, and the listener is added first so that OnLeaveTableResponse handles the
        /// reply.
        /// </summary>
        private void SendRequest() {
            this.Retain();
            StartTimer(10f);
            LeaveTableResponseSignal.AddListener(OnLeaveTableResponse);
            loadingWidgetController.ShowLoadingWidget(10);
            LeaveTableRequest request = new LeaveTableRequest();
            // gameStatus is set to 1 only when no game is running; otherwise it keeps the
            // request's default.
            if (!gameModel.IsGameInProgress()) {
                request.gameStatus = 1;
            }
            networkService.Send(request);
            GameStartPopup.gameStartReset = true;
            this.Release();
        }

        /// <summary>
        /// Removing the listener stops a later response from calling back into this finished
        /// command. The widget shown by SendRequest is hidden here.
        /// </summary>
        private void OnLeaveTableResponse(LeaveTableResponse obj) {
            CleanupOnSuccess();
            LeaveTableResponseSignal.RemoveListener(OnLeaveTableResponse);
            loadingWidgetController.HideLoadingWidget();
        }

        /// <summary>
        /// Mirrors the success cleanup before handing over to the base class's timeout handling.
        /// </summary>
        public override void CommandTimeouted() {
            LeaveTableResponseSignal.RemoveListener(OnLeaveTableResponse);
            loadingWidgetController.HideLoadingWidget();
            base.CommandTimeouted();
        }
    }
}
