/*
 * Handles a chest update from the server. A successful response reloads the chest model from the
 * received user chests before dispatching the update signal, so listeners see the loaded model; a
 * failed response is ignored.
 */
using net.fendenor.ginrummy.signals;
using strange.extensions.command.impl;

namespace net.fendenor.ginrummy
{
    public class ChestUpdateResponse : GinRummyResponse
    {
        public UserChest[] userChests;
    }

    public class ChestUpdateResponseCommand : Command
    {
        [Inject]
        public ChestUpdateResponse ChestUpdateResponse { get; set; }

        [Inject]
        public ChestUpdateSignal ChestUpdateSignal { get; set; }

        [Inject]
        public ChestModel ChestModel { get; set; }

        public override void Execute()
        {
            if (ChestUpdateResponse.isSuccess())
            {
                ChestModel.Load(ChestUpdateResponse.userChests);
                ChestUpdateSignal.Dispatch(ChestUpdateResponse);
            }
        }
    }
}
