/*
 * Asks the server for the friend list unless the model already marks friends as received;
 * GetFriendsResponseCommand sets that flag, so later executions send nothing.
 */
using net.fendenor.gaminglib.network;
using strange.extensions.command.impl;

namespace net.fendenor.ginrummy
{
	public class GetFriendsRequestCommand : Command
	{
		[Inject]
		public UserModel userModel { get; set; }
		[Inject]
		public INetworkService networkService { get; set; }

		public override void Execute()
		{
			if (userModel.IsFriendsReceived)
				return;
			networkService.Send (new GetFriendsRequest ());
		}
	}
}
