/*
 * Sends the injected table-creation request, then records on the game model that this table is
 * joined by creation.
 */
using net.fendenor.gaminglib.network;
using strange.extensions.command.impl;

namespace net.fendenor.ginrummy
{
	public class CreateTableRequestCommand : Command
	{
		[Inject]
		public INetworkService networkService { get; set;}
		[Inject]
		public CreateTableRequest createTableRequest { get; set;}
		[Inject]
		public GameModel gameModel { get; set; }
		
		public override void Execute()
		{
			networkService.Send(createTableRequest);
			gameModel.tableJoinType = "create_table";
		}
	}
}
