/*
 * Constants naming this package and its version.
 */
namespace Wellezo.Core.Net
{
    public static class PackageInfo
    {
        /// <summary>
        /// A const is copied into callers when they compile, so dependents see a change only after
        /// they are rebuilt.
        /// </summary>
        public const string PackageName = "Wellezo.Core.Net";
        public const string PackageVersion = "1.1.34";
    }
}
