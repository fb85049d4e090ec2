/*
 * Holds either an analytics flow with its sandbox flag, or an ErrorInfo passed to the Result base.
 */
using Wellezo.Core.Util;

namespace Wellezo.Dravalin.Services.Track
{
    public class AnalyticsFlowResult : Result
    {
        public AnalyticsFlowResult(string analyticsFlow, bool isSandbox)
        {
            AnalyticsFlow = analyticsFlow;
            IsSandbox = isSandbox;
        }
        /// <summary>
        /// On this error path AnalyticsFlow stays null and IsSandbox stays false.
        /// </summary>
        public AnalyticsFlowResult(ErrorInfo error) : base(error)
        {
        }

        public string AnalyticsFlow { get; private set; }
        public bool IsSandbox { get; private set; }
    }
}
