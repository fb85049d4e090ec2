/*
 * Constants naming this package and its version.
 */
namespace Wellezo.Core.JsonUtil
{
    public static class PackageInfo
    {
        /// <summary>
        /// A const is copied into callers when they compile, so dependents see a change only after
        /// they are rebuilt.
        /// </summary>
        public const string PackageName = "Wellezo.Core.JsonUtil";
        public const string PackageVersion = "1.0.14";
    }
}
