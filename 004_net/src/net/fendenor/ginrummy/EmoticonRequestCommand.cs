/*
 * Sends the chosen emoticon id to the server in an EmoticonRequest, passing the id on without
 * checking it against any emoticon list.
 */
using net.fendenor.gaminglib.network;
using strange.extensions.command.impl;

namespace net.fendenor.ginrummy
{
	public class EmoticonRequestCommand : Command
	{
		[Inject]
		public int emoticonId { get; set; }
		[Inject]
		public INetworkService networkService { get; set; }

		public override void Execute()
		{
			EmoticonRequest request = new EmoticonRequest();
			request.id = emoticonId;
			networkService.Send(request);
		}
	}
}
