using net.fendenor.gaminglib.network;
namespace net.fendenor.ginrummy
{
	public class GinRummyResponse : Response
	{
		public int command;
		public string command_name;
		public int error_code;

		/// <summary>
		/// Any nonzero error_code counts as failure.
		/// </summary>
		public override bool isSuccess()
		{
			return error_code == 0;
		}
	}
}
