/*
 * Incoming invite holding the inviter, table players, auto flag and table; the helpers below find
 * the inviter and measure the invite's age.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace net.fendenor.ginrummy
{
	[Serializable]
	public class InviteUserResponse : GinRummyResponse
	{
		private const float INVITE_DURATION_SECONDS = 10.0f;
		
		public User invitingUser;
		public List<User> players;
		public bool isAuto;
		public Table table;

		/// <summary>
		/// Returns the entry in players whose uid matches invitingUser, or null; players must be
		/// non-null.
		/// </summary>
		public User GetInvitingUser()
		{
			foreach (var player in players)
			{
				if (player.uid == invitingUser.uid)
				{
					return player;
				}
			}

			return null;
		}

		/// <summary>
		/// Stale once validityPeriod seconds have passed since receiveTime; with the 10-second
		/// default, an invite received 10.0 s ago is already stale.
		/// </summary>
		public bool IsStale(float validityPeriod = INVITE_DURATION_SECONDS)
		{
			var receiveTimeSpan = DateTime.Now - receiveTime;
			return receiveTimeSpan.TotalSeconds >= validityPeriod;
		}
	}
}
