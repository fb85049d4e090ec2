namespace net.fendenor.ginrummy
{
    /// <summary>
    /// One row of the send-coins tab: a friend and whether coins can still be sent to them.
    /// </summary>
    public class SendCoinsData
    {
        public Friend friend;
        public bool sendable;
    }
}
