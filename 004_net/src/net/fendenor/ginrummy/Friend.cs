using System;
using net.fendenor.gaminglib.facebook;
using net.fendenor.gaminglib.util;

namespace net.fendenor.ginrummy
{
	/// <summary>
	/// A user on the player's friend list as the server sends it, with the friend's current
	/// presence. Invitable friends are Facebook friends without the game; they exist only on the
	/// client and have no uid.
	/// </summary>
	[Serializable]
	public class Friend : User
	{
		/// <summary>
		/// The score that marks a friend last seen more than 60 days ago.
		/// </summary>
		private const int LAST_SEEN_OVER_60_DAYS = 5;

		public bool online;
		public bool isInTable;
		public bool isInTournament;
		public string pictureURL;
		/// <summary>
		/// The friend type the server sends: set for a friendship made in the game, unset for a
		/// Facebook friend. A set one keeps the friend out of the Facebook query for friends who
		/// cannot be sent coins.
		/// </summary>
		public bool fType;

		public bool IsInvitable { get; private set; }

		public static Friend CreateInvitableFriend(FacebookUser facebookUser)
		{
			Friend friend = new Friend();
			friend.name = (facebookUser.first_name + " " + facebookUser.last_name).Trim();
			if (facebookUser.picture != null && facebookUser.picture.data != null)
			{
				friend.pictureURL = facebookUser.picture.data.url;
			}
			friend.IsInvitable = true;
			return friend;
		}

		/// <summary>
		/// Facebook friends who have the game; these friendships come from Facebook and cannot be
		/// removed in the game.
		/// </summary>
		public bool IsInstalledFriend()
		{
			return !IsGuest && !IsInvitable && !fType;
		}

		/// <summary>
		/// How recently the friend was seen: 4 online or within a day, 3 within a week, 2 within two
		/// weeks, 1 within 30 days, 0 within 60 days, and LAST_SEEN_OVER_60_DAYS beyond that.
		/// last_seen is in milliseconds since the Unix epoch.
		/// </summary>
		public int GetLastSeenDateSortScore()
		{
			if (online)
			{
				return 4;
			}
			DateTime lastSeen = CommonUtil.GetDateTimeFromUnixTimestamp(last_seen / 1000.0);
			double days = (DateTime.UtcNow - lastSeen).TotalDays;
			if (days <= 1)
			{
				return 4;
			}
			if (days <= 7)
			{
				return 3;
			}
			if (days <= 14)
			{
				return 2;
			}
			if (days <= 30)
			{
				return 1;
			}
			if (days <= 60)
			{
				return 0;
			}
			return LAST_SEEN_OVER_60_DAYS;
		}
	}
}
