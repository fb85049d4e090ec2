namespace Wellezo.Core.Net
{
    /// <summary>
    /// The web client and the network status that the service packages share.
    /// </summary>
    public abstract class NetPackageBase
    {
        public abstract WebClientBase WebClient { get; }

        public abstract NetStatusBase NetStatus { get; }
    }
}
