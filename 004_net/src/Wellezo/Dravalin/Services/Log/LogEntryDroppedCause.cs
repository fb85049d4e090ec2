/*
 * Reasons a log entry was dropped.
 */
namespace Wellezo.Dravalin.Services.Log
{
    public enum LogEntryDroppedCause
    {
        /// <summary>
        /// The first three match JobDroppedCause in order and value (0 to 2). The ones after them
        /// add flood control and disposal causes.
        /// </summary>
        QueueSizeExceeded,
        MaxRetriesReached,
        Canceled,
        CallsSentMaxFloodControl,
        CallsQueuedMaxFloodControl,
        BatchesSentMaxFloodControl,
        ServiceDisposed
    }
}
