/*
 * Sends a free-coins request through the Facebook helper to at most the first 50 of the user's
 * Facebook friends, and only logs the raw result.
 */
using net.fendenor.gaminglib.facebook;
using net.fendenor.gaminglib.logger;
using strange.extensions.command.impl;
using UnityEngine;

namespace net.fendenor.ginrummy
{
	public class SpreadFreeCoinsCommand : Command
	{
		#region Data Members
		[Inject]
		public UserModel userModel { get; set; }

		[Inject]
		public FacebookHelper facebookHelper { get; set; }
		
		[Inject]
		public IPeakLogger logger { get; set; }
		#endregion

		#region implemented abstract members of Command
		public override void Execute ()
		{
			Friend[] friendList = userModel.FacebookFriends.ToArray ();
			// With 120 friends the array holds the first 50 ids and with 10 friends all 10. With
			// no friends an empty array is still sent.
			int availableSendCount = Mathf.Min (friendList.Length, 50);
			
			logger.D ("Spreading Free Coins to " + availableSendCount + " friends.");
			
			string[] fbids = new string[availableSendCount];
			for (int i = 0; i < availableSendCount; i++) {
				fbids [i] = friendList [i].uid.ToString ();
			}

			facebookHelper.SendCoinsRequest (fbids, (Facebook.Unity.IAppRequestResult r) => {
				logger.D ("SpreadFreeCoins RawResult: " + r.RawResult);
			});
		}
		#endregion
	}
}
