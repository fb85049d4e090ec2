/*
 * Request with no fields that carries only the quest-info command code.
 */
namespace net.fendenor.ginrummy.wheeloffortune
{
	public class QuestInfoRequest : GinRummyRequest
	{
		public QuestInfoRequest ()
		{
			command = ProtocolConstants.QuestInfoCommand;
		}
	}
}
