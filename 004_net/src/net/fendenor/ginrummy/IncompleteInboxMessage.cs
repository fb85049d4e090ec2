/*
 * Holds unsent draft text together with the thread it belongs to.
 */
namespace net.fendenor.ginrummy
{
    public class IncompleteInboxMessage
    {
        public string message;
        public long threadId = InboxMessageModel.NOT_IDENTIFIED_THREAD_ID;
    }
}
