/*
 * Handles a chest-activation reply. On success it dispatches the activation signal with the whole
 * response, then reports an unlock analytics event for the activated chest. On failure it
 * dispatches only the error code.
 */
using net.fendenor.ginrummy.campaign;
using net.fendenor.ginrummy.signals;
using Wellezo.GinRummyPlus.Analytics;

namespace net.fendenor.ginrummy
{
	public class ChestActivateResponseCommand : strange.extensions.command.impl.Command
	{
        [Inject]
        public ChestActivateResponse ChestActivateResponse { get; set; }
        [Inject]
        public ChestErrorSignal ChestErrorSignal { get; set; }
        [Inject]
        public ChestActivateSignal ChestActivateSignal { get; set; }
        [Inject]
        public ChestAnalytics ChestAnalytics { get; set; }

        public override void Execute()
        {
            if (this.ChestActivateResponse.isSuccess())
            {
                ChestActivateSignal.Dispatch(this.ChestActivateResponse);
                ChestAnalytics.SendChestUnlockedEvent(this.ChestActivateResponse.activatedChest);
            }
            else
            {
                // The failure path sends no analytics and passes only the error code, not the
                // response.
                ChestErrorSignal.Dispatch(this.ChestActivateResponse.error_code);
            }
        }
    }
}
