/*
 * Holds the package name and version as const strings; callers compile the values in, so a change
 * reaches them only when they are rebuilt.
 */
namespace Wellezo.Dravalin.Services.Track
{
    public static class PackageInfo
    {
        public const string PackageName = "Wellezo.Dravalin.Services.Track";
        public const string PackageVersion = "1.2.29";
    }
}
