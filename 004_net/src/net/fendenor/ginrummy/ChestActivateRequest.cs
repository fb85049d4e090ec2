/*
 * Defines the outgoing chest-activation message, which carries the chest index and is preset with
 * the activate command code.
 */
using net.fendenor.ginrummy.campaign;
using net.fendenor.ginrummy.signals;
using Wellezo.GinRummyPlus.Analytics;

namespace net.fendenor.ginrummy
{
    public class ChestActivateRequest : GinRummyRequest
    {
        public int chestIndex;

        public ChestActivateRequest():base()
		{
            command = ProtocolConstants.ChestActivateCommand;
        }
	}
}
