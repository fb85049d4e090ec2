/*
 * The same two int fields as ShareExtraParameters, with a Sender added.
 */
using System;

namespace net.fendenor.ginrummy
{
    [Serializable]
    public struct ShareClickExtraParameters
    {
        public int chip_history_event_type;
        public int share_type;
        public Sender sender;
    }
}
