/*
 * JsonToken is a bit-flag set of JSON token kinds stored in a ushort, so several kinds can be
 * combined into one mask.
 */
using System;

namespace Wellezo.Core.JsonUtil
{
    [Flags]
    public enum JsonToken : ushort
    {
        /// <summary>
        /// Undefined is 0, the empty set. Each other member owns one bit from 1&lt;&lt;0 to
        /// 1&lt;&lt;11, which leaves four of the sixteen bits free.
        /// </summary>
        Undefined   = 0
      , Whitespace  = 1 << 0
      , Null        = 1 << 1
      , True        = 1 << 2
      , False       = 1 << 3
      , String      = 1 << 4
      , Number      = 1 << 5
      , ObjectBegin = 1 << 6
      , ObjectEnd   = 1 << 7
      , ArrayBegin  = 1 << 8
      , ArrayEnd    = 1 << 9
      , Colon       = 1 << 10
      , Comma       = 1 << 11
    };
}
