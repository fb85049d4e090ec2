/*
 * Client identifiers with explicit numbers; Core.Platform.ClientId has the same members plus two
 * more.
 */
namespace Wellezo.Core.Util
{
    /// <summary>Identifies the various clients in use.</summary>
    public enum ClientId
    {
        /// <summary>
        /// Unknown is -1, and the default value 0 names no member.
        /// </summary>
        Unknown = -1,
        Web = 1,
        iPhone = 2,
        iPad = 25,
        AndroidPhone = 3,
        AndroidTablet = 13,
        Kindle = 24,
        PC = 273,
        MAC = 274,
        WP8 = 26,
        Metro = 27
    }
}
