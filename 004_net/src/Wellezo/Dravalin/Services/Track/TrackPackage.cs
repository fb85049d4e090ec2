using Wellezo.Core.Net;
using Wellezo.Core.Util;
using Wellezo.Dravalin.Services.Common;

namespace Wellezo.Dravalin.Services.Track
{
    /// <summary>
    /// The track service of the app. Calls go through the batched service, so Service and
    /// BatchedService are the same instance; its queue is kept under storagePath.
    /// </summary>
    public class TrackPackage
    {
        private readonly BatchedTrackService service;

        public TrackPackage(ServicesCommonPackageBase servicesCommon, IHeartBeat heartBeat, NetPackageBase net,
            IThreadDispatcher dispatcher, PreferencesBase preferences, string storagePath)
        {
            service = new BatchedTrackService(servicesCommon.Client, net.NetStatus, heartBeat, storagePath);
        }

        public TrackServiceBase Service
        {
            get { return service; }
        }

        public BatchedTrackServiceBase BatchedService
        {
            get { return service; }
        }
    }
}
