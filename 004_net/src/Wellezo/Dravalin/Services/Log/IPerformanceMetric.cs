/*
 * A metric has a name and turns itself into a JSON-style dictionary.
 */
using System.Collections.Generic;

namespace Wellezo.Dravalin.Services.Log
{
    public interface IPerformanceMetric
    {
        string Metric { get; }
        Dictionary<string, object> ToJson();
    }
}
