/*
 * Constants naming this package and its version.
 */
using UObject = System.Object;

namespace Wellezo.Dravalin.Services.Log {
    public static class PackageInfo {
        /// <summary>
        /// A const is copied into callers at compile time, so dependents need a rebuild to see
        /// changes.
        /// </summary>
        public const string PackageName    = "Wellezo.Dravalin.Services.Log";
        public const string PackageVersion = "1.0.28";
    }
}
