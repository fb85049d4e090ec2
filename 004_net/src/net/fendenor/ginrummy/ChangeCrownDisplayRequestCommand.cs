/*
 * Turns the player's crown display on or off. It updates the local user, then signals listeners
 * with the user's uid and the new status, then sends the change to the server as a
 * ShowCrownRequest.
 */
using strange.extensions.command.impl;
using net.fendenor.gaminglib.network;
using net.fendenor.ginrummy.signals;

namespace net.fendenor.ginrummy
{
	public class ChangeCrownDisplayRequestCommand : Command
	{
		[Inject]
		public bool CrownStatus { get; set; }
		[Inject]
		public INetworkService NetworkService { get; set; }
		[Inject]
		public ChangeCrownDisplaySignal ChangeCrownDisplaySignal{ get; set; }
		[Inject]
		public UserModel UserModel { get; set; }

		public override void Execute ()
		{
			// Without a loaded user there is no uid to signal, so nothing is changed or sent.
			if (this.UserModel.user == null)
				return;
			
			this.UserModel.user.ChangeCrownDisplay (CrownStatus);
			ChangeCrownDisplaySignal.Dispatch (this.UserModel.user.uid, CrownStatus);
			var request = new ShowCrownRequest (CrownStatus);
			NetworkService.Send (request);
		}

		public class ShowCrownRequest : GinRummyRequest
		{
			public bool showCrown;

			public ShowCrownRequest (bool shouldShow) : base()
			{
				command = ProtocolConstants.showCrownCommand;
				showCrown = shouldShow;
			}
		}
	}
}
