/*
 * Leave request whose gameStatus field can carry GAME_NOT_STARTED_YET, the value 1.
 */
namespace net.fendenor.ginrummy
{
    public class LeaveTableRequest : GinRummyRequest
    {
        public const int GAME_NOT_STARTED_YET = 1;
        public int gameStatus;

        public LeaveTableRequest()
        {
            command = ProtocolConstants.leaveTableCommand;
        }
    }
}
