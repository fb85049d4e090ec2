/*
 * Serializable uid, name and level, all three held as strings.
 */
using System;

namespace net.fendenor.ginrummy
{
    [Serializable]
    public struct Sender
    {
        public string uid;
        public string name;
        public string level;
    }
}
