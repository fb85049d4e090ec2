namespace Wellezo.Core.Net
{
    /// <summary>
    /// Network settings, built once through Builder. ActiveCheckUrl is the host whose
    /// reachability counts as being online; CheckIntervalSeconds is the time between checks.
    /// </summary>
    public class NetSettings
    {
        private NetSettings(string activeCheckUrl, float checkIntervalSeconds)
        {
            ActiveCheckUrl = activeCheckUrl;
            CheckIntervalSeconds = checkIntervalSeconds;
        }

        public string ActiveCheckUrl { get; private set; }

        public float CheckIntervalSeconds { get; private set; }

        public class Builder
        {
            public string ActiveCheckUrl;
            public float CheckIntervalSeconds = 10f;

            public NetSettings Build()
            {
                return new NetSettings(ActiveCheckUrl, CheckIntervalSeconds);
            }
        }
    }
}
