/*
 * Carries the per-tier chest descriptions returned by the server. On a successful response the
 * command copies that array into ChestModel and then dispatches ChestInfoSignal, so listeners read
 * the model after it has been filled.
 */
using System;
using net.fendenor.ginrummy.signals;
using strange.extensions.command.impl;

namespace net.fendenor.ginrummy
{
    public class ChestInfoResponse : GinRummyResponse
    {
        public ChestInfo[] chests;
    }

    [Serializable]
    public class ChestInfo
    {
        public string chestType;
        public long maxChips;
        public int maxXP;
        public int rewardCount;
    }

    public class ChestInfoResponseCommand : Command
    {
        [Inject]
        public ChestInfoResponse ChestInfoResponse { get; set; }

        [Inject]
        public ChestModel ChestModel { get; set; }

        [Inject]
        public ChestInfoSignal ChestInfoSignal { get; set; }

        public override void Execute()
        {
            // A failed response changes nothing, so any earlier chestInfos stay in the model.
            if (ChestInfoResponse.isSuccess()) {
                ChestModel.chestInfos = ChestInfoResponse.chests;
                ChestInfoSignal.Dispatch();
            }
        }
    }
}
