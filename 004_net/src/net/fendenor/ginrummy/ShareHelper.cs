/*
 * Builds Facebook share links for a won game or an added friend by filling URL templates with
 * string.Format, then passes each link to the Facebook SDK share dialog with an empty title and
 * description.
 */
using System;
using Facebook.Unity;

namespace net.fendenor.ginrummy
{
    public class ShareHelper
    {
        private static string guestImageUrl = "https://ginrummyplus.example/assets/img/guest_avatars/{0}.png";
        private static string shareFriendLink = "https://ginrummyplus.example/static/og/add/buddy?pic={0}&friend_name={1}";
        private static string shareWinLink = "https://ginrummyplus.example/static/og/beat/tough_rival?pic={0}&opponent_name={1}&game_score={2}";

        public void ShareWin(string uid, string opponentName, string gameScore)
        {
            // uid fills the pic slot, and opponentName and gameScore fill the next two slots,
            // inserted exactly as given.
            string url = string.Format(shareWinLink, uid, opponentName, gameScore);
            FB.ShareLink(new Uri(url), string.Empty, string.Empty, null, null);
        }

        public void ShareAddFriend(string uid, string friendName)
        {
            string url = string.Format(shareFriendLink, uid, friendName);
            FB.ShareLink(new Uri(url), string.Empty, string.Empty, null, null);
        }
    }
}
