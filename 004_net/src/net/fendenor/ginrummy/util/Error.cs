namespace net.fendenor.ginrummy.util
{
    /// <summary>
    /// Why a login failed. errorCode is a Type value (7xx) or a server error code; userBan is set
    /// only for a banned user.
    /// </summary>
    public class Error
    {
        /// <summary>
        /// 700 is the generic login error and 702 a Facebook error; the login screen picks its
        /// popup by these values.
        /// </summary>
        public enum Type
        {
            LOGIN_ERROR = 700,
            FORCE_UPDATE = 701,
            USER_BAN = 704,
            BLOCKED_DUE_TO_GDPR = 705,
            COUNTRY_NOT_SUPPORT = 706
        }

        public readonly int errorCode;
        public readonly string errorText;
        public readonly UserBan userBan;

        public Error(int errorCode, string errorText, UserBan userBan = null)
        {
            this.errorCode = errorCode;
            this.errorText = errorText;
            this.userBan = userBan;
        }
    }
}
