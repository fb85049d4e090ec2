namespace net.fendenor.ginrummy
{
    public static class ABTestTracking
    {
        /// <summary>
        /// The tracking_request_type values of an A/B test sent with the login data.
        /// </summary>
        public enum TrackType
        {
            ONLY_TRACK = 1,
            TRACK_REPORT = 3
        }
    }
}
