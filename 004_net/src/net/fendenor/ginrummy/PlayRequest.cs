/*
 * Play request: card source, card id, hand data, turn id and meld flag.
 */
namespace net.fendenor.ginrummy
{
	public class PlayRequest : GinRummyRequest
	{
		public int from;
		public int cardId;
		public UserHandData userHand;
		public int turnId;
		public bool isMeld;
		
		public PlayRequest()
		{
			command = ProtocolConstants.playCommand;
		}

		/// <summary>
		/// Only a source of 1 counts as the deck; any other value of from is not.
		/// </summary>
		public bool IsFromDeck()
		{
			return from == 1;
		}
	}
}
