/*
 * Push message announcing an incoming friendship, carried as a Friend.
 */
using System;

namespace net.fendenor.ginrummy
{
	[Serializable]
	public class IncomingFriendshipResponse : GinRummyResponse
	{
		public Friend user;
	}
}
