/*
 * Serializable holder for a single long field, minimum_amount.
 */
using System;

namespace net.fendenor.ginrummy {

    [Serializable]
    public class Rule
    {
        public long minimum_amount;
    }
}
