/*
 * Join-friend-table request built only through two factories; both set autoSit, and they differ
 * only in isInvited.
 */
using System;

namespace net.fendenor.ginrummy
{
	[Serializable]
	public class JoinFriendTableRequest : GinRummyRequest
	{
		public string userId;
		public bool autoSit;
		public bool isInvited;

		/// <summary>
		/// Private, so every instance comes from the factories and carries the command code.
		/// </summary>
		private JoinFriendTableRequest()
		{
			command = ProtocolConstants.joinFriendTableCommand;
		}

		/// <summary>
		/// Challenge acceptance: isInvited is true.
		/// </summary>
		public static JoinFriendTableRequest CreateAcceptChallengeRequest(string userId)
		{
			return new JoinFriendTableRequest
			{
				autoSit = true,
				isInvited = true,
				userId = userId
			};
		}

		/// <summary>
		/// Plain join of a friend's table: isInvited is false.
		/// </summary>
		public static JoinFriendTableRequest CreateJoinFriendTableRequest(string userId)
		{
			return new JoinFriendTableRequest
			{
				autoSit = true,
				isInvited = false,
				userId = userId
			};
		}
	}
}
