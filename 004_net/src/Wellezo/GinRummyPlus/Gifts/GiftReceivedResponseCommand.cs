/*
 * Forwards every gift-received response to GiftReceivedSignal as it is, without checking
 * isSuccess, and leaves all handling to the listeners.
 */
using net.fendenor.ginrummy.signals;
using strange.extensions.command.impl;

namespace Wellezo.GinRummyPlus.Gifts
{
    public class GiftReceivedResponseCommand : Command
    {
        [Inject]
        public GiftReceivedResponse GiftReceivedResponse { get; set; }

        [Inject]
        public GiftReceivedSignal GiftReceivedSignal { get; set; }

        public override void Execute()
        {
            GiftReceivedSignal.Dispatch(GiftReceivedResponse);
        }
    }
}
