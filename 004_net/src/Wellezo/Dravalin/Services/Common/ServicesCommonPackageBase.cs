namespace Wellezo.Dravalin.Services.Common
{
    /// <summary>
    /// The settings and the client that the service packages share.
    /// </summary>
    public abstract class ServicesCommonPackageBase
    {
        public abstract ServicesSettings Settings { get; }

        public abstract ServiceClientBase Client { get; }
    }
}
