/*
 * Invitable-user reply carrying a list of ChallengeUser entries.
 */
using System;
using System.Collections.Generic;

namespace net.fendenor.ginrummy
{
	[Serializable]
	public class InvitableUserListResponse : GinRummyResponse
	{
		public List<ChallengeUser> users;
	}
}
