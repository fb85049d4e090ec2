/*
 * Serializable success flag with an error string.
 */
using System;

namespace net.fendenor.ginrummy
{
    [Serializable]
    public struct SendCoinsResponse
    {
        public bool success;
        public string error;
    }
}
