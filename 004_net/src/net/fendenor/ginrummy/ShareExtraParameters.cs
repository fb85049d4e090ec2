/*
 * Serializable chip_history_event_type and share_type, both ints.
 */
using System;

namespace net.fendenor.ginrummy
{
    [Serializable]
    public struct ShareExtraParameters
    {
        public int chip_history_event_type;
        public int share_type;
    }
}
