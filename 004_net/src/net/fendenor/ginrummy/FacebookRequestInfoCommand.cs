/*
 * Fetches the logged-in Facebook user's profile and invitable friends, and skips both requests for
 * guest logins. The profile callback copies the email into the shared user model and saves a
 * non-empty email in PlayerPrefs under a key the model supplies. The friends callback stores the
 * list on the model and dispatches a signal so listeners can read it.
 */
using System.Collections.Generic;
using UnityEngine;
using net.fendenor.ginrummy.signals;
using net.fendenor.gaminglib.facebook;
using strange.extensions.command.impl;

namespace net.fendenor.ginrummy
{
	public class FacebookRequestInfoCommand : Command
	{
		[Inject]
		public LoginType loginType{ get; set;}
		[Inject]
		public IFacebookService facebookService{ get; set;}
		[Inject]
		public UserModel userModel{ get; set;}
		[Inject]
		public FacebookInvitableFriendsReceivedSignal facebookInvitableFriendsReceivedSignal{ get; set;}

		public override void Execute()
		{
			if (loginType == LoginType.GUEST)
				return;
			facebookService.RequestUserInfo ("me", OnUserRequestComplete, null);
			facebookService.GetInvitableFriends (OnInvitableFriendRequestComplete, null);
		}

		private void OnUserRequestComplete(FacebookUser user){
			// Without a user in the model there is nowhere to put the email, so the whole response
			// is dropped.
			if (userModel.user == null)
				return;
			
			userModel.user.email = user.email;
			// An empty email is still copied to the model but is not saved, so any value already
			// stored under the key stays.
			if(string.IsNullOrEmpty(user.email)){
				return;
			}
			string emailKey = userModel.GetEmailKey();
			PlayerPrefs.SetString (emailKey, user.email);
			PlayerPrefs.Save ();
		}

		private void OnInvitableFriendRequestComplete(List<FacebookUser> invitableFriends)
		{
            userModel.invitableFriends = invitableFriends;
			facebookInvitableFriendsReceivedSignal.Dispatch();
		}
	}
}
