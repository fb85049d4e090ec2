/*
 * Applies an online-friends response to the stored friend list and then notifies listeners. Every
 * stored friend first has all presence flags reset, so any friend missing from the response ends
 * up offline. Friends matched by uid get their profile data and presence copied from the response
 * entry.
 */
using System.Collections.Generic;
using net.fendenor.ginrummy.signals;
using strange.extensions.command.impl;

namespace net.fendenor.ginrummy
{
	public class GetOnlineFriendsResponseCommand : Command
	{
		[Inject]
		public GetOnlineFriendsResponse response { get; set; }
		[Inject]
		public UserModel userModel{ get; set;}
		[Inject]
		public FriendsReceivedSignal friendsReceivedSignal { get; set; }

		public override void Execute()
		{
			List<Friend> friendList = userModel.friends;
			List<Friend> onlineFriendList = response.friends;

			for (int i = 0; i < friendList.Count; i++)
			{
				Friend friend = friendList[i];
				friend.online = false;
				friend.isInTable = false;
				friend.isInPrivate = false;
				friend.isInTournament = false;
				// This is a linear search for each friend, so the cost grows with the size of both
				// lists.
				Friend onlineFriend = onlineFriendList.Find(o => o.uid == friend.uid);
				if (onlineFriend == null)
					continue;
				UpdateFriend(friend, onlineFriend);
			}

			friendsReceivedSignal.Dispatch();
		}

		private static void UpdateFriend(Friend friend, Friend onlineFriend)
		{
			UserModel.UpdateUser(friend, onlineFriend);
			friend.online = onlineFriend.online;
			friend.isInTable = onlineFriend.isInTable;
			friend.isInTournament = onlineFriend.isInTournament;
		}
	}
}
