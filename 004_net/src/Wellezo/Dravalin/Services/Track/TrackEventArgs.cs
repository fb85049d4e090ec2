using System;
using System.Collections.Generic;

namespace Wellezo.Dravalin.Services.Track
{
    /// <summary>
    /// A batch of track calls about to be sent; setting Cancel keeps it queued.
    /// </summary>
    public class CancelableTrackBatchEventArgs : EventArgs
    {
        public CancelableTrackBatchEventArgs(List<ITrackCall> calls)
        {
            Calls = calls;
        }

        public List<ITrackCall> Calls { get; private set; }

        public bool Cancel { get; set; }
    }

    /// <summary>
    /// A batch of track calls the service has accepted.
    /// </summary>
    public class TrackBatchEventArgs : EventArgs
    {
        public TrackBatchEventArgs(List<ITrackCall> calls)
        {
            Calls = calls;
        }

        public List<ITrackCall> Calls { get; private set; }
    }

    public class TrackCallEventArgs : EventArgs
    {
        public TrackCallEventArgs(ITrackCall call)
        {
            Call = call;
        }

        public ITrackCall Call { get; private set; }
    }

    /// <summary>
    /// A track call that will not be sent, and why.
    /// </summary>
    public class TrackCallDroppedEventArgs : EventArgs
    {
        public TrackCallDroppedEventArgs(ITrackCall droppedCall, TrackCallDroppedCause cause)
        {
            DroppedCall = droppedCall;
            Cause = cause;
        }

        public ITrackCall DroppedCall { get; private set; }

        public TrackCallDroppedCause Cause { get; private set; }
    }
}
