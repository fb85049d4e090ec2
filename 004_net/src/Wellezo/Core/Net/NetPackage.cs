using Wellezo.Core.Util;

namespace Wellezo.Core.Net
{
    /// <summary>
    /// The settings and dispatcher are those the client and the status were made with.
    /// </summary>
    public class NetPackage : NetPackageBase
    {
        private readonly WebClientBase webClient;
        private readonly NetStatusBase netStatus;

        public NetPackage(WebClientBase webClient, IThreadDispatcher dispatcher, NetSettings settings, NetStatusBase netStatus)
        {
            this.webClient = webClient;
            this.netStatus = netStatus;
        }

        public override WebClientBase WebClient
        {
            get { return webClient; }
        }

        public override NetStatusBase NetStatus
        {
            get { return netStatus; }
        }
    }
}
