namespace Wellezo.Dravalin.Services.Common
{
    /// <summary>
    /// Name and version constants for this package, compiled into callers as literals.
    /// </summary>
    public static class PackageInfo
    {
        public const string PackageName = "Wellezo.Dravalin.Services.Common";
        public const string PackageVersion = "1.1.40";
    }
}
