/*
 * Job storage for ITrackCall, with an extra event for loaded track calls beside the inherited
 * OnJobLoaded.
 */
using System;
using Wellezo.Dravalin.Services.Common;

namespace Wellezo.Dravalin.Services.Track
{
    public interface IBatchedTrackStorage : IBatchedJobStorage<ITrackCall>
    {
        event EventHandler<TrackCallEventArgs> OnTrackCallsLoaded;
    }
}
