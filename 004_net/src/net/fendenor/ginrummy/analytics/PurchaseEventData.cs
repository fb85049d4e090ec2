/*
 * Serializable purchase analytics payload recording the screen, trigger and order id.
 */
using System;

namespace net.fendenor.ginrummy.analytics
{
    [System.Serializable]
    public class PurchaseEventData : CustomEventData
    {
        public string screen;
        public string trigger;
        public string order_id;
    }
}
