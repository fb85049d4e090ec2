/*
 * Builds a single ServiceClient once, from the network package's web client and the given
 * settings. It then hands out that same client and those same settings through its two properties.
 */
using Wellezo.Core.Net;

namespace Wellezo.Dravalin.Services.Common
{
    public class ServicesCommonPackage : ServicesCommonPackageBase
    {
        private readonly ServicesSettings settings;
        private readonly ServiceClientBase client;

        public ServicesCommonPackage(NetPackageBase net, ServicesSettings settings)
        {
            this.settings = settings;
            client = new ServiceClient(net.WebClient, settings);
        }

        public override ServicesSettings Settings
        {
            get { return settings; }
        }

        public override ServiceClientBase Client
        {
            get { return client; }
        }
    }
}
