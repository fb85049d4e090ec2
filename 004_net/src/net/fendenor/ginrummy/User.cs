using System;
using net.fendenor.gaminglib.util;
using Wellezo.GinRummyPlus;

namespace net.fendenor.ginrummy
{
	/// <summary>
	/// Player or spectator data as sent by the server.
	/// </summary>
	[Serializable]
	public class User
	{
		public long uid;
		public string name;
		public string email;
		public string locale;
		public string userType;
		public long chips;
		public long gems;
		public int level;
		public string levelGroup;
		public ulong exp;
		public int status;
		public int totalExp;
		public ulong last_seen;
		public int position;
		public uint score;
		public UserStatistic statistics;
		public uint winCount;
		public uint ginCount;
		public uint gameCount; 
		public long biggestWin;	
		public double memberSince;
		public bool isInPrivate;
		public UserAccessory accessories;
		public bool isOnFire;
		public int winLoseCount;

		public int giftId;
		public long giftValidTill;
		public float latestGiftTimeUpdate;
		public string giftSenderName;
		public long giftSender;
		
		/// <summary>
		/// Counts the gift's validity down by the whole seconds passed since the last call. This
		/// changes giftValidTill and the timestamp as a side effect. For example, if 2.6 seconds
		/// have passed, 2 is subtracted and the remaining fraction carries over to the next call.
		/// </summary>
		public long GetRemainingGiftTime() {
			float pastTime = UnityEngine.Time.realtimeSinceStartup;
			if(pastTime > latestGiftTimeUpdate) {
				long passedSeconds = (long) (pastTime - latestGiftTimeUpdate);
				giftValidTill -= passedSeconds;
				latestGiftTimeUpdate += passedSeconds;
			}
			return giftValidTill;
		}

		/// <summary>
		/// A negative uid marks a guest account.
		/// </summary>
		public bool IsGuest
		{
			get
			{
				return uid < 0;
			}
		}

		/// <summary>
		/// The values match the server's position numbers: -1, 0 and 1.
		/// </summary>
		public enum UserPosition
		{
			Spectator = -1,
			FirstPlayer,
			SecondPlayer
		}

		public bool IsPlayer
		{
			get
			{
				return position == (int) UserPosition.FirstPlayer ||
					   position == (int)UserPosition.SecondPlayer;
			}
		}

		public bool IsSpectator
		{
			get
			{
				return position == (int) UserPosition.Spectator;
			}
		}

		/// <summary>
		/// Guests keep their full name, which may be null. Only registered users get the shortened
		/// form.
		/// </summary>
		public string GetShortName()
		{
			if(IsGuest)
				return name;

			if(name == null)
				return string.Empty;
			
			return net.fendenor.gaminglib.util.TextUtil.GetShortName(name);
		}

		public string GetFirstName()
		{
			if(name == null)
				return string.Empty;
			
			// Split on a single space always yields at least one element, so an empty name returns
			// an empty string.
			string[] subnames = name.Split(' ');
			int length = subnames.Length;
			if(length < 1)
				return string.Empty;
			
			return subnames[0];
		}
		
		public string GetLastName()
		{
			if(name == null)
				return string.Empty;
			
			string[] subnames = name.Split(' ');
			int length = subnames.Length;
			if(length < 1)
				return string.Empty;
			
			return subnames[subnames.Length-1];
		}

		/// <summary>
		/// Calculates the knock count of this user
		/// </summary>
		/// <returns>Knock count, at least 1</returns>
		public uint CalculateKnockCount()
		{
			if (statistics == null)
			{
				// Uses unsigned arithmetic, so ginCount set to uint.MaxValue wraps to 0 before the
				// Max call.
				return Math.Max(ginCount + 1, 1);
			}
			
			if (statistics.roundWin == 0)
			{
				statistics.roundWin = winCount * 3;
			}
			// Avoid cases where gin count cannot reach round win count
			if (ginCount > statistics.roundWin)
			{
				statistics.roundWin = (uint) (ginCount * 1.5f);
			}
			
			// Player is in knock
			// if player won all wins by gins or undercuts then player is in knock no need to 
			// calculate safes
			if (ginCount + statistics.undercut > statistics.roundWin)
			{
				return 1;
			}
			
			// Reduce already winned rounds
			uint totalKnockCount = statistics.roundWin - ginCount - statistics.undercut;
			
			return Math.Max(totalKnockCount, 1);
		}

		public bool IsCrownEnabled
		{
			get { return accessories != null && accessories.showCrown; }
		}

		public bool IsFlagEnabled
		{
			get { return accessories != null && accessories.showFlag; }
		}

		public string Crown
		{
			get { return accessories == null ? string.Empty : accessories.crown;}
		}

		public string Flag
		{
			get { return accessories == null ? string.Empty : accessories.flag;}
		}

		public void ChangeCrownDisplay(bool shouldShow)
		{
			if (accessories == null) return;
			accessories.showCrown = shouldShow;
		}

		public void ChangeFlagDisplay(bool shouldShow)
		{
			if (accessories == null) return;
			accessories.showFlag = shouldShow;
		}
	}
}
