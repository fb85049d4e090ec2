/*
 * Missed-challenge slider whose button dispatches a play-now request, then closes itself through
 * inherited Close.
 */
using net.fendenor.ginrummy.signals;

namespace net.fendenor.ginrummy
{
    public class ChallengeMissedNotificationView : TopSlider
    {
        [Inject]
        public PlayNowRequestSignal playNowRequestSignal { get; set; }

        public void SendChallenge()
        {
            playNowRequestSignal.Dispatch();
            Close();
        }
    }
}
