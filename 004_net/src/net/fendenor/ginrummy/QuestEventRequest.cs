/*
 * Request with no fields that carries only the quest-event command code.
 */
using net.fendenor.gaminglib.build;

namespace net.fendenor.ginrummy
{
	public class QuestEventRequest : GinRummyRequest 
	{
		public QuestEventRequest()
		{
			command = ProtocolConstants.QuestEventCommand;
		}
	}
}
