/*
 * Turns the player's flag display on or off. It updates the local user first, then signals
 * listeners with the uid and status, and finally sends a ShowFlagRequest to the server.
 */
using strange.extensions.command.impl;
using net.fendenor.gaminglib.network;
using net.fendenor.ginrummy.signals;

namespace net.fendenor.ginrummy
{
	public class ChangeFlagDisplayRequestCommand : Command
	{
		[Inject]
		public bool FlagStatus { get; set; }
		[Inject]
		public INetworkService NetworkService { get; set; }
		[Inject]
		public ChangeFlagDisplaySignal ChangeFlagDisplaySignal{ get; set; }
		[Inject]
		public UserModel UserModel { get; set; }

		public override void Execute ()
		{
			// With no user loaded the command does nothing, not even the server request.
			if (this.UserModel.user == null)
				return;

			this.UserModel.user.ChangeFlagDisplay (FlagStatus);
			ChangeFlagDisplaySignal.Dispatch (this.UserModel.user.uid, FlagStatus);
			var request = new ShowFlagRequest (FlagStatus);
			NetworkService.Send (request);
		}

		public class ShowFlagRequest : GinRummyRequest
		{
			public bool showFlag;

			public ShowFlagRequest (bool shouldShow) : base()
			{
				command = ProtocolConstants.showFlagCommand;
				showFlag = shouldShow;
			}
		}
	}
}
