/*
 * Login reply with the user, rooms, friends, tournament state, legal agreement, chests and daily
 * bonus, and it derives ban state from error_code. Helper types hold friend counts, agreement
 * texts and flags, and a ban code.
 */
using System;
using System.Collections.Generic;
using net.fendenor.ginrummy.tournament;
using net.fendenor.gaminglib.build;
using net.fendenor.gaminglib.util;

namespace net.fendenor.ginrummy
{
	[Serializable]
	public class LoginResponse : GinRummyResponse
	{
		public User user;
		public List<Room> rooms;
		public List<Friend> friends;
		public List<Friend> notInstalled;
		public FriendsData friendsData;
		public uint timeBonusInterval;
		public int timeForNextEvent;
		public bool isInGame;
		public bool isInTournament;
		public TournamentDetails tournament;
		public UserAgreement legal;
		public UserChest[] userChests;
		public DailyBonusData dailyBonusPrint;

		/// <summary>
		/// False for both a null friends list and an empty one.
		/// </summary>
		public bool HasFriends()
		{
			return friends != null && friends.Count > 0;
		}
		
		/// <summary>
		/// Any error_code of 90 or more counts as a ban; for example, 93 is banned, while 0 and 89
		/// are not.
		/// </summary>
		public bool IsUserBanned
		{
			get { return error_code >= 90; }
		}

		public UserBan GetUserBan()
		{
			return new UserBan(this);
		}
	}

	[Serializable]
	public class FriendsData
	{
		public int onlineCount;
		public List<long> uids;
	}

	[Serializable]
	public class UserAgreement
	{
		private const string mandatory = "MANDATORY";
		public bool tosUpdated;
		public bool ppUpdated;
		public string helpLink;
		public string ppLink;
		public string tosLink;
		public UserAgreementTexts text;
		public string type;

		public bool IsMandatory
		{
			get
			{
				// Exact, case-sensitive match against the mandatory constant; a null or empty type
				// is never mandatory.
				return !string.IsNullOrEmpty(type) && type.Equals(mandatory);
			}
		}
	}

	[Serializable]
	public class UserAgreementTexts
	{
		public string button;
		public string message;
		public string title;
		public string ppButton;
		public string tosButton;
	}

	public class UserBan
	{
		public int banCode;

		public UserBan(LoginResponse loginResponse)
		{
			// Follows the same 90 threshold as IsUserBanned: codes below it become -1, so 95 stays
			// 95 and 4 becomes -1.
			this.banCode = loginResponse.error_code < 90 ? -1 : loginResponse.error_code;
		}

		public UserBan(int banCode)
		{
			this.banCode = banCode;
		}
	}
}
