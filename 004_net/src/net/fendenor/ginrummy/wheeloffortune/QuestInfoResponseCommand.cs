/*
 * Stores a successful quest info reply in the game model. Failed replies leave the earlier value
 * in place, so QuestEventResponseCommand keeps requesting quest info while the stored value stays
 * null.
 */
using net.fendenor.ginrummy.signals;
using net.fendenor.gaminglib.util;
using strange.extensions.command.impl;

namespace net.fendenor.ginrummy.wheeloffortune
{
	public class QuestInfoResponseCommand : Command
    {
		[Inject]
		public QuestInfoResponse questInfoResponse { get; set; }

        [Inject]
        public GameModel gameModel { get; set; }

        public override void Execute()
		{
            if (questInfoResponse.isSuccess())
            {
                gameModel.questInfoResponse = questInfoResponse;
            }
        }
	}
}
