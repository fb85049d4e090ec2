/*
 * Constants naming this package and its version.
 */
namespace Wellezo.Core.Tasks
{
    public static class PackageInfo
    {
        /// <summary>
        /// A const is copied into callers at compile time, so dependents need a rebuild to see
        /// changes.
        /// </summary>
        public const string PackageName = "Wellezo.Core.Tasks";
        public const string PackageVersion = "1.0.27";
    }
}
