/*
 * Obsolete batched track service that adds batch events and an immediate flush to ITrackService.
 */
using System;

namespace Wellezo.Dravalin.Services.Track
{
    [Obsolete("Use BatchedTrackServiceBase instead.")]
    public interface IBatchedTrackService : ITrackService, IDisposable
    {
        /// <summary>
        /// The before-send event takes cancelable arguments, so a handler can cancel the batch.
        /// </summary>
        event EventHandler<CancelableTrackBatchEventArgs> OnBeforeSend;
        /// <summary>
        /// Dropped calls, sent batches and loaded calls each have their own event.
        /// </summary>
        event EventHandler<TrackCallDroppedEventArgs> OnCallDropped;
        event EventHandler<TrackBatchEventArgs> OnAfterSent;
        event EventHandler<TrackCallEventArgs> OnTrackCallLoaded;

        /// <summary>
        /// SendImmediately sends queued calls right away instead of waiting for the next batch.
        /// </summary>
        void SendImmediately();
    }
}
