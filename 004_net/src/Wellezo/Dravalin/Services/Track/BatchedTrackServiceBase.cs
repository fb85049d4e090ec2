/*
 * Declares the batching contract for track services: subclasses implement SendImmediately and
 * Dispose and report each stage of a batch through four protected Raise helpers, each of which
 * invokes its matching event only when it has subscribers and passes this instance as sender.
 */
using System;

namespace Wellezo.Dravalin.Services.Track
{
    /// <summary>
    /// A track service that queues its calls and sends them in batches.
    /// </summary>
    public abstract class BatchedTrackServiceBase : TrackServiceBase, IBatchedTrackService
    {
        public event EventHandler<CancelableTrackBatchEventArgs> OnBeforeSend;
        public event EventHandler<TrackCallDroppedEventArgs> OnCallDropped;
        public event EventHandler<TrackBatchEventArgs> OnAfterSent;
        public event EventHandler<TrackCallEventArgs> OnTrackCallLoaded;

        /// <summary>
        /// Sends the queued calls now instead of at the next batch.
        /// </summary>
        public abstract void SendImmediately();

        public abstract void Dispose();

        protected bool RaiseBeforeSend(CancelableTrackBatchEventArgs e)
        {
            if (OnBeforeSend != null)
            {
                OnBeforeSend(this, e);
            }
            // True means go ahead. With no handlers the result is just the negation of whatever
            // Cancel the caller set, and any handler that sets Cancel to true makes it false.
            return !e.Cancel;
        }

        protected void RaiseCallDropped(TrackCallDroppedEventArgs e)
        {
            if (OnCallDropped != null)
            {
                OnCallDropped(this, e);
            }
        }

        protected void RaiseAfterSent(TrackBatchEventArgs e)
        {
            if (OnAfterSent != null)
            {
                OnAfterSent(this, e);
            }
        }

        protected void RaiseTrackCallLoaded(TrackCallEventArgs e)
        {
            if (OnTrackCallLoaded != null)
            {
                OnTrackCallLoaded(this, e);
            }
        }
    }
}
