namespace net.fendenor.ginrummy
{
    public static class GDPRUtil
    {
        /// <summary>
        /// The current_status values of the GDPR data sent with the login data; any other value
        /// blocks the login.
        /// </summary>
        public enum GDPRStatus
        {
            NONE = 0
        }
    }
}
