/*
 * Server reply to an offer trigger: a success flag and the resulting active offer entry.
 */
using System;

namespace net.fendenor.ginrummy.campaign
{
    [Serializable]
    public class SpecialOfferTriggerResponse
    {
        public bool success;
        public ActiveSpecialOffer data;
    }
}
