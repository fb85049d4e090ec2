/*
 * Emoticon request that sends a chosen emoticon by its integer id.
 */
namespace net.fendenor.ginrummy
{
	public class EmoticonRequest : GinRummyRequest
	{
		public int id;

		public EmoticonRequest()
		{
			command = ProtocolConstants.emoticonCommand;
		}
	}
}
