/*
 * Serializable success flag, a list of strings in data, and error text.
 */
using System;
using System.Collections.Generic;

namespace net.fendenor.ginrummy
{
    [Serializable]
    public struct UnsendableFriendResponse
    {
        public bool success;
        public List<string> data;
        public string error;
    }
}
