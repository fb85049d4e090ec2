/*
 * Reasons a queued job was dropped.
 */
namespace Wellezo.Core.Util
{
    public enum JobDroppedCause
    {
        /// <summary>
        /// QueueSizeExceeded is 0, so it is the default value.
        /// </summary>
        QueueSizeExceeded,
        MaxRetriesReached,
        Canceled
    }
}
