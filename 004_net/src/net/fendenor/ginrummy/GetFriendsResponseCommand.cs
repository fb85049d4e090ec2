/*
 * Handles the server's friend list. It stores and sorts the friends on the user model, marks them
 * received and notifies listeners, then asks for inbox threads if those were requested earlier.
 * For non-guest users it rebuilds the list of friends who cannot be sent chips from two sources
 * that both append to the same model list. One source is Facebook lookups of uninstalled users,
 * sent in batches of up to 50 IDs. The other is an HTTP call to the sent-chips endpoint. Both are
 * asynchronous, so the list fills as callbacks arrive, in no fixed order.
 */
using System.Collections.Generic;
using net.fendenor.gaminglib.facebook;
using net.fendenor.gaminglib.http;
using net.fendenor.gaminglib.logger;
using net.fendenor.ginrummy.signals;
using net.fendenor.gaminglib.network;
using strange.extensions.command.impl;
using UnityEngine;

namespace net.fendenor.ginrummy
{
	public class GetFriendsResponseCommand : Command
	{
		[Inject]
		public GetFriendsResponse response { get; set; }
		[Inject]
		public IPeakLogger logger { get; set; }
		[Inject]
		public IHttpClient httpClient { get; set; }
		[Inject]
		public IFacebookService facebookService { get; set; }
		[Inject]
		public UserModel userModel { get; set; }
		[Inject]
		public AppModel appModel { get; set; }
		[Inject]
		public FriendsReceivedSignal friendsReceivedSignal { get; set; }
		[Inject]
		public INetworkService networkService { get; set; }

		public override void Execute()
		{
			// Setting this flag first makes GetFriendsRequestCommand skip any further requests.
			userModel.IsFriendsReceived = true;
			userModel.friends = response.friends;
			userModel.SortFriendList();
			friendsReceivedSignal.Dispatch();

			GetInboxMessageThreadsIfRequested();

			if (userModel.user.IsGuest)
				return;

			// Clearing before both requests keeps the new asynchronous results from piling onto
			// entries from an earlier response.
			userModel.unsendableFriends.Clear();
			RequestUnsendableFriendsFromFacebook();
			RequestUnsendableFriendsFromServer();
		}

		private void GetInboxMessageThreadsIfRequested()
		{
			if(userModel.IsMessagesRequested)
			{
				networkService.Send(new InboxMessageThreadsRequest());
			}
		}

		private void RequestUnsendableFriendsFromFacebook()
		{
			List<string> uidList = new List<string>();
			for (int i = 0; i < userModel.friends.Count; i++)
			{
				Friend friend = userModel.friends[i];
				// Only non-guest friends whose fType is false go to Facebook, and their uid is
				// sent as a string.
				if (!friend.IsGuest && !friend.fType)
					uidList.Add(friend.uid.ToString());
			}
			RequestUnsendableFriendsFromFacebook(uidList);
		}

		private void RequestUnsendableFriendsFromFacebook(List<string> uidList)
		{
			if (uidList == null || uidList.Count == 0)
				return;

			int uidListCount = uidList.Count;

			// Up to 50 IDs go in a single call; a larger list is split into batches.
			if (uidListCount <= 50)
			{
				facebookService.GetUninstalledUsers(ref uidList, (List<string> users) =>
				{
					userModel.unsendableFriends.AddRange(users);
				});
			}
			else
			{
				//create remaining and first50 list
				string[] uidArray = uidList.ToArray();
				string[] first50 = new string[50];
				// This takes the last 50 IDs, not the first. For 120 IDs it copies indices 70 to
				// 119, and the resize keeps 0 to 69 for the next call.
				System.Array.Copy(uidArray, uidListCount - 50, first50, 0, 50);
				System.Array.Resize(ref uidArray, uidListCount - 50);
				List<string> remainingUidList = new List<string>(uidArray);
				List<string> first50UidList = new List<string>(first50);

				facebookService.GetUninstalledUsers(ref first50UidList, (List<string> users) =>
				{
					userModel.unsendableFriends.AddRange(users);
					// Recursing from inside the callback sends the batches one after another; 120
					// IDs go out as 50, 50, then 20.
					RequestUnsendableFriendsFromFacebook(remainingUidList);
				});
			}
		}

		private void RequestUnsendableFriendsFromServer()
		{
			HttpRequest request = new HttpRequest.PeakBuilder(appModel.HttpHost + "mobile/sent_chips_friends", RequestMethod.POST)
				.AddHeader("token", appModel.web_token).EnableLog().Build();
			httpClient.Send(request, (HttpResponse response) =>
				{
					UnsendableFriendResponse unsendableFriendResponse = JsonUtility.FromJson<UnsendableFriendResponse>(response.Text);
					// Only a response marked success with non-null data adds IDs; otherwise the
					// list holds only the Facebook results.
					if (unsendableFriendResponse.success && unsendableFriendResponse.data != null)
						userModel.unsendableFriends.AddRange(unsendableFriendResponse.data);
				});
		}
	}
}
