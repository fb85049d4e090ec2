/*
 * Enumerates nine metric kinds with implicit values from 0 (Api) to 8 (Timing), in declaration
 * order.
 */
namespace Wellezo.Dravalin.Services.Track
{
    public enum PerfMetric
    {
        Api,
        Fps,
        Bandwidth,
        MemUsage,
        Transition,
        Request,
        Load,
        Error,
        Timing
    }
}
