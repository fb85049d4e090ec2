/*
 * Applies a play result from the server. On success it records the thrown card and routes the
 * response to the player or opponent signal by comparing uids. On failure it either ignores the
 * error or asks for a game restore, depending on the code.
 */
using strange.extensions.command.impl;

using net.fendenor.ginrummy.signals;

namespace net.fendenor.ginrummy
{
    public class PlayResponseCommand : Command
    {
        [Inject]
        public PlayResponse playResponse { get; set; }

        [Inject]
        public PlayerPlaySignal playerPlaySignal { get; set; }

        [Inject]
        public OpponentPlaySignal opponentPlaySignal { get; set; }

        [Inject]
        public UserModel userModel { get; set; }

        [Inject]
        public GameModel gameModel { get; set; }

        [Inject]
        public RestoreGameRequestSignal restoreGameRequestSignal { get; set; }

        public override void Execute() {
            if (playResponse.isSuccess()) {
                HandleSuccess();
            } else {
                HandleError();
            }
        }

        private void HandleSuccess() {
            gameModel.throwCard = playResponse.throwCard;
            if (playResponse.uid.Equals(userModel.user.uid)) {
                // Auto-play is detected by the server's counter rising. Stored 1 and received 2
                // marks this play as automatic, and 2 is then stored for the next comparison; an
                // equal count marks it as manual.
                gameModel.isAutoPlayed = playResponse.autoPlayCount > gameModel.autoPlayCount;
                gameModel.autoPlayCount = playResponse.autoPlayCount;
                playerPlaySignal.Dispatch(playResponse);
            } else {
                // Opponent plays only update the opponent's counter; no auto-play flag is derived
                // for them.
                gameModel.opponentAutoPlayCount = playResponse.autoPlayCount;
                opponentPlaySignal.Dispatch(playResponse);
            }
        }

        private void HandleError() {
            // Codes 4 and 5 are ignored. Any other code, including values with no named member,
            // falls to default and requests a game restore.
            switch ((PlayResponseErrorType) (playResponse.error_code)) {
                case PlayResponseErrorType.WRONG_PLAY_WHILE_WAITING_MELD:
                case PlayResponseErrorType.WRONG_PLAY_AFTER_MELD:
                break;

                default:
                    restoreGameRequestSignal.Dispatch();
                break;
            }
        }

        private enum PlayResponseErrorType {
            NO_ERROR = 0,

            NOT_IN_TABLE = 1,
            NO_GAME = 2,
            ANOTHER_NOT_YOUR_TURN = 3,
            WRONG_PLAY_WHILE_WAITING_MELD = 4,
            WRONG_PLAY_AFTER_MELD = 5,

            WRONG_THROW_CARD = -2,
            NOT_YOUR_TURN = -1,
            THROW_CARD_IN_PILE = -3,

            HAND_NOT_SYNC_WITH_SERVER = -10,
            MISSING_CARD_IN_HAND = -101
        }
    }
}
