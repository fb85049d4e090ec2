/*
 * Starts the tutorial without the server by parsing an embedded join-table response and loading it
 * into the game model as if a table had been joined. The local user is mapped onto the second
 * seat, and the model is reset and put into GAME_START. The table fields are then filled and the
 * tutorial flag set, and JoinTableSignal is dispatched with no payload.
 */
using UnityEngine;

using strange.extensions.command.impl;

using net.fendenor.ginrummy.signals;
using net.fendenor.ginrummy.util.statemachine;

namespace net.fendenor.ginrummy.commands
{

    public class OpenTutorialCommand : Command
    {
        [Inject]
        public GameModel gameModel { get; set; }

        [Inject]
        public UserModel userModel { get; set; }

        [Inject]
        public JoinTableSignal joinTableSignal { get; set; }

        public override void Execute() {
            const string joinTableResponseTutorial = "{\"command\":2001,\"command_name\":\"SERVER_JOIN_TABLE\",\"error_code\":0,\"players\":[{\"uid\":-999,\"name\":\"Sam T.\",\"chips\":24606,\"level\":16,\"country\":null,\"levelGroup\":\"Hitman\",\"exp\":54,\"status\":3,\"last_seen\":1461671093000,\"statistics\":{\"roundPlayed\":893,\"roundWin\":146,\"undercut\":15,\"maxSafe\":1200,\"totalSafe\":9726,\"safeWinCount\":41},\"position\":0},{\"uid\":-1001,\"name\":\"Guest\",\"chips\":34565,\"level\":17,\"country\":null,\"levelGroup\":\"Hitman\",\"exp\":72,\"status\":0,\"last_seen\":1461671805000,\"statistics\":{\"roundPlayed\":1007,\"roundWin\":229,\"undercut\":12,\"maxSafe\":401,\"totalSafe\":18049,\"safeWinCount\":87},\"position\":1}],\"spectators\":[],\"tableInfo\":{\"tableId\":4209,\"gameType\":0,\"bet\":2500,\"tableState\":\"GAME_STARTING\",\"gameStartTime\":10,\"safeChips\":500},\"position\":1,\"roomId\":3,\"game\":null,\"timeBonusStage\":0,\"timeBonusRemainingTime\":0}";
            JoinTableResponse response = JsonUtility.FromJson<JoinTableResponse>(joinTableResponseTutorial);

            // players[1] is the seat the local user takes. Its position is copied to the user, and
            // its uid is replaced with the real uid so that later uid comparisons treat this seat
            // as the local player.
            userModel.user.position = response.players[1].position;
            response.players[1].uid = userModel.user.uid;
            // Reset runs before the fields below are assigned, so it cannot undo them.
            gameModel.Reset();
            gameModel.StateMachine.State = FsmState.GAME_START;

            gameModel.roomId = response.roomId;
            gameModel.spectators = response.spectators;
            gameModel.players = response.players;
            gameModel.TableInfo = response.tableInfo;
            gameModel.reconnectedGame = false;
            gameModel.previouslyPlayedOpponent = null;
            gameModel.isTutorialActive = true;

            this.joinTableSignal.Dispatch();
        }
    }
}
