/*
 * Presence update for one friend: online, seated at a table, in a tournament, or on fire.
 */
using System;

namespace net.fendenor.ginrummy
{
	[Serializable]
	public class FriendStatusChangeResponse : GinRummyResponse
	{
		public string userId;
		public bool online;
		public bool isInTable;
		public bool isInTournament;
		public bool isOnFire;
	}
}
