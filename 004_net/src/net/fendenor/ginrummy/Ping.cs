/*
 * Provides the IPing ping payload and fixed timeouts, serializing one reused PingRequest stamped
 * with the current Unix timestamp.
 */
using net.fendenor.gaminglib.util;
using net.fendenor.gaminglib.network;

namespace net.fendenor.ginrummy
{
    public class Ping : IPing
    {
        INetworkService networkService;
        PingRequest pingRequest;

        public Ping(INetworkService service)
        {
            networkService = service;
        }

        /// <summary>
        /// Returns null without a network service; otherwise it creates the request once and
        /// restamps it on each call.
        /// </summary>
        public byte[] PingMessage()
        {
            if (networkService == null)
            {
                return null;
            }

            if (pingRequest == null)
            {
                pingRequest = new PingRequest();
            }
            pingRequest.t = CommonUtil.GetUnixTimestamp();
            return networkService.ConvertRequestToByteArray(pingRequest);
        }

        public int PingTimeout()
        {
            return 20000;
        }

        /// <summary>
        /// Ten times the value returned by PingTimeout.
        /// </summary>
        public int KeepAliveTimeout()
        {
            return 200000;
        }
    }
}
