/*
 * Serializable containers: a list under data pairs each device_id with a User.
 */
using System.Collections.Generic;

namespace net.fendenor.ginrummy.util
{
	[System.Serializable]
	public class UserAccountData
	{
		public List<UserAccount> data;
	}

	[System.Serializable]
	public class UserAccount
	{
		public string device_id;
		public User user;
	}
}
