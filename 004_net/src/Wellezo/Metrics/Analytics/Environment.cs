/*
 * Deployment tiers. This type shares its name with System.Environment, so a file that imports both
 * needs a qualified name.
 */
namespace Wellezo.Metrics.Analytics
{
    public enum Environment
    {
        Development,
        Sandbox,
        Production
    }
}
