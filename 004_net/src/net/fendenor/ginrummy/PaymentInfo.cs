/*
 * Serializable paid flag plus a total coin amount held as a long.
 */
using System;

namespace net.fendenor.ginrummy
{
    [Serializable]
    public struct PaymentInfo
    {
        public bool is_paid;
        public long total_coin_amount;
    }
}
