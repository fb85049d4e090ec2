using Wellezo.Core.Util;

namespace Wellezo.Dravalin.Services.Common
{
    /// <summary>
    /// Where the services are and which app calls them; built once through Builder.
    /// </summary>
    public class ServicesSettings
    {
        private ServicesSettings(string wellezoAppId, string wellezoServiceUrl, IThreadDispatcher threadDispatcher)
        {
            WellezoAppId = wellezoAppId;
            WellezoServiceUrl = wellezoServiceUrl;
            ThreadDispatcher = threadDispatcher;
        }

        public string WellezoAppId { get; private set; }

        /// <summary>
        /// The base address that service paths are appended to, ending in "/".
        /// </summary>
        public string WellezoServiceUrl { get; private set; }

        public IThreadDispatcher ThreadDispatcher { get; private set; }

        public class Builder
        {
            public string WellezoAppId;
            public string WellezoServiceUrl;
            public IThreadDispatcher ThreadDispatcher;

            public ServicesSettings Build()
            {
                string url = WellezoServiceUrl ?? string.Empty;
                if (!url.EndsWith("/"))
                {
                    url += "/";
                }
                return new ServicesSettings(WellezoAppId, url, ThreadDispatcher);
            }
        }
    }
}
