using System;

namespace Wellezo.Core.Net
{
    /// <summary>
    /// Obsolete contract that exposes a web client, its settings, a network status object and a
    /// transport factory as one disposable bundle.
    /// </summary>
    [Obsolete("Use NetPackageBase instead.")]
    public interface INetPackage : IDisposable
    {
        WebClientBase WebClient {get;}
        NetSettings Settings {get;}
        NetStatusBase NetStatus {get;}
        TransportFactoryBase TransportFactory {get;}
    }
}
