/*
 * Serializable pair of an int type code and an int count.
 */
using System;

namespace net.fendenor.ginrummy
{
    [Serializable]
    public struct ProcessedItem
    {
        public int type;
        public int count;
    }
}
