/*
 * Server reply carrying the friend entries for the tournament friend list.
 */
namespace net.fendenor.ginrummy.tournament
{
    public class TournamentFriendResponse : GinRummyResponse
    {
        public TournamentFriend[] friendInfo;
    }
}
