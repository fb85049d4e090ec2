/*
 * Builds the request that asks the server for tournament friend data.
 */
namespace net.fendenor.ginrummy
{
    public class TournamentFriendRequest : GinRummyRequest
    {
        public TournamentFriendRequest()
        {
            command = ProtocolConstants.TournamentFriendsCommand;
        }
    }
}
