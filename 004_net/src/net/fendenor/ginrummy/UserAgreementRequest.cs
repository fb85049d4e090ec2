/*
 * Agreement update request; from takes help or gameStart, and updateTOS and updatePP carry the two
 * update flags.
 */
namespace net.fendenor.ginrummy
{
    public class UserAgreementRequest : GinRummyRequest
    {
        public const string help = "help";
        public const string gameStart = "gameStart";

        public bool updateTOS;
        public bool updatePP;
        public string from;

        public UserAgreementRequest()
        {
            command = ProtocolConstants.userAgreementCommand;
        }
    }
}
