/*
 * Constants naming this package and its version.
 */
namespace Wellezo.Metrics.Analytics
{
    public static class PackageInfo
    {
        /// <summary>
        /// A const is copied into callers at compile time, so dependents need a rebuild to see
        /// changes.
        /// </summary>
        public const string PackageName = "Wellezo.Metrics.Analytics";
        public const string PackageVersion = "0.9.20";
    }
}
