/*
 * On a successful gift-gained response, updates the GiftManager quantities first and then
 * dispatches GiftGainedSignal with the response. Because of this order, listeners see the gifts
 * already updated. A failed response does nothing.
 */
using net.fendenor.ginrummy.signals;
using strange.extensions.command.impl;

namespace Wellezo.GinRummyPlus.Gifts
{
    public class GiftGainedResponseCommand : Command
    {
        [Inject]
        public GiftGainedResponse GiftGainedResponse { get; set; }

        [Inject]
        public GiftManager GiftManager { get; set; }

        [Inject]
        public GiftGainedSignal GiftGainedSignal { get; set; }

        public override void Execute()
        {
            if (GiftGainedResponse.isSuccess())
            {
                GiftManager.UpdateUserGifts(GiftGainedResponse.gifts);
                GiftGainedSignal.Dispatch(GiftGainedResponse);
            }
        }
    }
}
