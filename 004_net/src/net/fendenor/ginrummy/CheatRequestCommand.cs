/*
 * Forwards an already built CheatRequest to the server as it stands, without adding or checking
 * any fields.
 */
using net.fendenor.gaminglib.network;
using strange.extensions.command.impl;

namespace net.fendenor.ginrummy
{
	public class CheatRequestCommand : Command
	{
		[Inject]
		public CheatRequest CheatRequest { get; set; }
		[Inject]
		public INetworkService NetworkService { get; set; }

		public override void Execute ()
		{
			NetworkService.Send (CheatRequest);
		}
	}
}
