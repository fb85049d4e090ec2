/*
 * Holds the lobby's client-side state: flags for which lobby views, tutorials and chest screens
 * are open, the sorted room list with its overall bet range, the selected room id, and two queues
 * of incoming challenge invites. The flags combine in IsChallengeRequestsEnabled to decide whether
 * invites may be shown now, and Reset returns the model to its empty state with rooms null and
 * roomId -1.
 */
using net.fendenor.gaminglib.util;
using UnityEngine;
using System;
using System.Collections.Generic;
using net.fendenor.gaminglib;
using net.fendenor.ginrummy.director;

namespace net.fendenor.ginrummy
{
	public class LobbyModel
	{
		[Inject]
		public SettingsModel settingsModel { get; set; }

		/// <summary>
		/// Stays null until Rooms is assigned, and again after Reset; GetMinBet, GetMaxBet and the
		/// indexer all read it, so Rooms must be set first.
		/// </summary>
		private List<Room> rooms = null;
		private readonly Queue<InviteUserResponse> challengeRequests = new Queue<InviteUserResponse>();
		private readonly Queue<InviteUserResponse> privateChallengeRequests = new Queue<InviteUserResponse>();
		public bool IsCreateTableViewActive = false;
		public bool IsPlayNowTutorialActive = false;
		public bool IsBuyCoinsViewActive = false;
		public bool IsInboxActive = false;
		public bool IsHelpViewActive = false;
		public bool IsSettingsActive = false;
		public bool IsWheelOfFortuneTutorialActive = false;
		public bool IsPrivateTableAnimationActive = false;
		public bool IsTournamentTutorialActive = false;
		public bool IsChestCanvasOpen = false;
		public bool IsChestClaimInProgress = false;
		public bool IsChestTutorialActive = false;
		public bool IsPushNotificationListActive = false;
		public bool didReceiveDailyBonusResponse = false;
		public bool didReceiveQuestEventResponse = false;
		public bool didShowLobbyView = false;
		public bool didPressPlayNow = false;
		public bool didShowWheelOfFortuneTutorial = false;
		public bool didCheckLobbyViews = false;
		public long minBet = 0;
		public long maxBet = 0;
		public CustomWebPopupResponse customWebPopupResponse = null;
		public IWebViewPopup customWebPopup;

		/// <summary>
		/// -1 means no room is selected; Reset restores it.
		/// </summary>
		private int roomId = -1;

		public bool IsChallengeRequestsEnabled
		{
			// Needs the user's ChallengeOn setting and every blocking view closed; any one open
			// flag, or BlockedByChest, makes it false.
			get { return settingsModel.ChallengeOn && !IsCreateTableViewActive && !IsPrivateTableAnimationActive && !IsPlayNowTutorialActive && !IsBuyCoinsViewActive && !IsInboxActive && !IsHelpViewActive && !IsSettingsActive && !IsWheelOfFortuneTutorialActive && !IsTournamentTutorialActive && !IsPushNotificationListActive && !BlockedByChest; }
		}

		public bool IsChallengeRequestsEnabledForFriends
		{
			// Same checks as IsChallengeRequestsEnabled minus the ChallengeOn setting, so this
			// stays true with that setting off as long as no view blocks.
			get { return !IsCreateTableViewActive && !IsPrivateTableAnimationActive && !IsPlayNowTutorialActive && !IsBuyCoinsViewActive && !IsInboxActive && !IsHelpViewActive && !IsSettingsActive && !IsWheelOfFortuneTutorialActive && !IsTournamentTutorialActive && !IsPushNotificationListActive && !BlockedByChest; }
		}

		/// <summary>
		/// Also true while the top scene reported by GinCamera is a chest or chest info scene, even
		/// when none of the chest flags are set.
		/// </summary>
		private bool BlockedByChest { get { return IsChestClaimInProgress || IsChestCanvasOpen || IsChestTutorialActive || GinCamera.GetTopScene().IsChest() || GinCamera.GetTopScene().IsChestInfo(); } }
		public Queue<InviteUserResponse> ChallengeRequests { get { return challengeRequests; } }
		public Queue<InviteUserResponse> PrivateChallengeRequests { get { return privateChallengeRequests; } }

		public List<Room> Rooms
		{
			set
			{
				// The given list is kept, not copied, and List.Sort reorders it in place by
				// ascending roomId; the bet range is recomputed on every assignment.
				rooms = value;
				rooms.Sort((left,right) => left.roomId - right.roomId);
				minBet = GetMinBet();
				maxBet = GetMaxBet();
			}
			get { return rooms; }
		}

		public int RoomId
		{
			get { return roomId; }
			set { roomId = value; }
		}

		/// <summary>
		/// Matches a lowercased room name with spaces removed against the lowercased enum name, so a room
		/// named "Quick Play" becomes "quickplay" and the match ignores case.
		/// Throws if none matches or if rooms is null.
		/// </summary>
		public Room this[RoomType type]
		{
			get
			{
				for (var i = 0; i < rooms.Count; i++)
				{
					if (rooms[i].name.Replace(" ", string.Empty).ToLower().Equals(type.ToString().ToLower()))
					{
						return rooms[i];
					}
				}
				throw new ArgumentException("Cannot find a room with type " + type.ToString());
			}
		}

		/// <summary>
		/// Smallest room minBet, using -1 as the nothing-seen-yet marker; rooms with minBet 200, 50
		/// and 1000 give 50, and an empty list gives -1.
		/// </summary>
		private long GetMinBet()
		{
			long min = -1;
			for (int i = 0, count = rooms.Count; i < count; ++i)
			{
				Room room = rooms[i];
				if ( min == -1 || room.minBet < min)
				{
					min = room.minBet;
				}
				
			}
			return min;
		}

		/// <summary>
		/// Largest room maxBet, found the same way; an empty list also gives -1.
		/// </summary>
		private long GetMaxBet()
		{
			long max = -1;
			for (int i = 0, count = rooms.Count; i < count; ++i)
			{
				Room room = rooms[i];
				if (max == -1 || room.maxBet > max)
				{
					max = room.maxBet;
				}
			}
			return max;
		}

		public void ClearChallenges()
		{
			ChallengeRequests.Clear();
			PrivateChallengeRequests.Clear();
		}

		
		/// <summary>
		/// Flags not assigned here, such as IsInboxActive, IsPrivateTableAnimationActive and
		/// didShowLobbyView, keep their values, as do minBet and maxBet.
		/// </summary>
		public void Reset()
		{
			IsTournamentTutorialActive = false;
			IsWheelOfFortuneTutorialActive = false;
			IsCreateTableViewActive = false;
			IsPlayNowTutorialActive = false;
			IsBuyCoinsViewActive = false;
			IsHelpViewActive = false;
			IsSettingsActive = false;
			didReceiveDailyBonusResponse = false;
			didReceiveQuestEventResponse = false;
			IsChestClaimInProgress = false;
			IsChestTutorialActive = false;
			IsChestCanvasOpen = false;
			IsPushNotificationListActive = false;
			didShowWheelOfFortuneTutorial = false;
			customWebPopupResponse = null;
			
			ClearChallenges();
			rooms = null;
			roomId = -1;
			
		}
	}
}
