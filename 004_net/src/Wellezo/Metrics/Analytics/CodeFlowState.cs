/*
 * Three outcome states. Success is 0, so it is the default.
 */
namespace Wellezo.Metrics.Analytics
{
    public enum CodeFlowState
    {
        Success,
        Failure,
        Missing
    }
}
