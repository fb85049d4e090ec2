/*
 * Runtime platforms. The first seven keep the same order and values as the obsolete
 * UnityUtil.Platform, and NoValue is added at 7.
 */
namespace Wellezo.Core.Platform
{
    public enum Platform
    {
        iOS,
        Android,
        Amazon,
        Windows,
        Web,
        Editor,
        Unknown,
        NoValue
    }
}
