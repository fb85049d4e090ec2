/*
 * Logs the outcome of a gift send. Success only logs. On failure, it also dispatches
 * GiftErrorSignal with the response's error code, so other code reacts only to failures, through
 * that signal.
 */
using net.fendenor.gaminglib.logger;
using net.fendenor.ginrummy.signals;
using strange.extensions.command.impl;

namespace Wellezo.GinRummyPlus.Gifts
{
    public class GiftSendResponseCommand : Command
    {
        [Inject]
        public GiftSendResponse GiftSendResponse { get; set; }

        [Inject]
        public GiftErrorSignal GiftErrorSignal { get; set; }

        [Inject]
        public IPeakLogger PeakLogger { get; set; }

        public override void Execute()
        {
            if (GiftSendResponse.isSuccess())
            {
                PeakLogger.I("Gift sent successfully.");
            }
            else
            {
                PeakLogger.I("Gift send failed. Error code: " + GiftSendResponse.error_code);
                GiftErrorSignal.Dispatch(GiftSendResponse.error_code);
            }
        }
    }
}
