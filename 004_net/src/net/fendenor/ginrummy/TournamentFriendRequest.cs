namespace net.fendenor.ginrummy
{
    public class TournamentFriendRequest : GinRummyRequest
    {
        public TournamentFriendRequest()
        {
            command = 6034;
        }
    }
}
