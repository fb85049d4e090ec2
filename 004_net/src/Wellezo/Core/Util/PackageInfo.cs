/*
 * Constants naming this package and its version.
 */
namespace Wellezo.Core.Util
{
    public static class PackageInfo
    {
        /// <summary>
        /// A const is copied into callers at compile time, so dependents need a rebuild to see
        /// changes.
        /// </summary>
        public const string PackageName = "Wellezo.Core.Util";
        public const string PackageVersion = "1.1.43";
    }
}
