/*
 * Client identifiers with explicit, non-contiguous values. This copy adds WebGLFacebook and
 * NoValue beyond the Core.Util version.
 */
namespace Wellezo.Core.Platform
{
    public enum ClientId
    {
        /// <summary>
        /// Unknown is -1, and default(ClientId), which is 0, names no member.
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
        Metro = 27,
        /// <summary>
        /// The values of these two members follow the Util copy's numbers; no other member uses
        /// them.
        /// </summary>
        WebGLFacebook = 438,
        NoValue = 439
    }
}
