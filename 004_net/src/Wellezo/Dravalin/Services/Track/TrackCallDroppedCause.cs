/*
 * Seven reasons a tracking call can be dropped: queue size, retry limit, cancellation, three
 * flood-control limits, and disposal.
 */
namespace Wellezo.Dravalin.Services.Track
{
    public enum TrackCallDroppedCause
    {
        QueueSizeExceeded,
        MaxRetriesReached,
        Canceled,
        CallsSentMaxFloodControl,
        CallsQueuedMaxFloodControl,
        BatchesSentMaxFloodControl,
        ServiceDisposed
    }
}
