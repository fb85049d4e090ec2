/*
 * Economy kinds. Free is 0, so it is the default.
 */
namespace Wellezo.Metrics.Analytics
{
    public enum GameEconomy
    {
        Free,
        Paid,
        MixedSpend
    }
}
