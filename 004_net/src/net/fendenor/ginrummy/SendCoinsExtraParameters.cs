/*
 * Serializable Sender plus a facebook_request_id string.
 */
using System;

namespace net.fendenor.ginrummy
{
    [Serializable]
    public struct SendCoinsExtraParameters
    {
        public Sender sender;
        public string facebook_request_id;
    }
}
