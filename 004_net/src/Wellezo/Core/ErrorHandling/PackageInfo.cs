/*
 * Compile-time constants naming this error-handling package and its version string.
 */
namespace Wellezo.Core.ErrorHandling
{
	public static class PackageInfo
	{
		public const string PackageName = "Wellezo.Core.ErrorHandling";
		public const string PackageVersion = "0.5.5";
	}
}
