/*
 * On a successful restore reply, loads the ongoing game into the game model and then signals that
 * the game was restored; failed replies are ignored. The model is updated first so listeners read
 * the restored game.
 */
using net.fendenor.ginrummy.signals;
using strange.extensions.command.impl;

namespace net.fendenor.ginrummy
{
	public class RestoreGameResponseCommand : Command
    {
        [Inject]
        public RestoreGameResponse restoreGameResponse { get; set; }

        [Inject]
        public GameModel gameModel { get; set; }

        [Inject]
        public RestoreGameSignal restoreGameSignal { get; set; }

        public override void Execute()
        {
		    if(restoreGameResponse.isSuccess())
		    {
                gameModel.UpdateGameModelWithOngoingGame(restoreGameResponse.game);
                restoreGameSignal.Dispatch();
		    }
		}
	}
}
