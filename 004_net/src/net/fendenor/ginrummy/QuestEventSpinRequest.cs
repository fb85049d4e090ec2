/*
 * Request with no fields that carries only the quest-event-spin command code.
 */
using net.fendenor.gaminglib.util;

namespace net.fendenor.ginrummy
{
	public class QuestEventSpinRequest : GinRummyRequest
	{
		public QuestEventSpinRequest()
		{
			command = ProtocolConstants.QuestEventSpinCommand;
		}
	}
}
