/*
 * Wraps the injected chat text in a ChatRequest and sends it to the server unchanged, with no
 * trimming or length check here.
 */
using net.fendenor.gaminglib.network;
using strange.extensions.command.impl;

namespace net.fendenor.ginrummy
{
	public class ChatRequestCommand : Command
	{
		[Inject]
		public string message { get; set; }
		[Inject]
		public INetworkService networkService { get; set; }

		public override void Execute()
		{
			ChatRequest request = new ChatRequest();
			request.message = message;
			networkService.Send(request);
		}
	}
}
