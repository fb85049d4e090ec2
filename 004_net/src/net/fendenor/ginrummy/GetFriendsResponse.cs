/*
 * Friends-list reply carrying the friends as Friend entries.
 */
using System;
using System.Collections.Generic;

namespace net.fendenor.ginrummy
{
	[Serializable]
	public class GetFriendsResponse : GinRummyResponse
	{
		public List<Friend> friends;
	}
}
