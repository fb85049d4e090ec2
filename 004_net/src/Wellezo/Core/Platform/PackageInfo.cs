/*
 * Constants naming this package and its version.
 */
namespace Wellezo.Core.Platform
{
    public static class PackageInfo
    {
        /// <summary>
        /// A const is copied into callers at compile time, so dependents need a rebuild to see
        /// changes.
        /// </summary>
        public const string PackageName = "Wellezo.Core.Platform";
        public const string PackageVersion = "0.1.15";
    }
}
