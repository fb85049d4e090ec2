/*
 * Online-friends reply carrying its friends as Friend entries.
 */
using System;
using System.Collections.Generic;

namespace net.fendenor.ginrummy
{
	[Serializable]
	public class GetOnlineFriendsResponse : GinRummyResponse
	{
		public List<Friend> friends;
	}
}
