/*
 * Serializable reply with a success flag and a SuccessFailExpireData breakdown in data.
 */
using System;

namespace net.fendenor.ginrummy
{
    [Serializable]
    public struct CollectCoinsResponse
    {
        public bool success;
        public SuccessFailExpireData data;
    }
}
