/*
 * Obsolete platform list. Its values 0 to 6 match Core.Platform.Platform, which adds NoValue; a
 * number cast between the two maps these members one to one.
 */
using System;

namespace Wellezo.Core.UnityUtil
{
    [Obsolete("Use Core.Platform.Platform class instead")]
    public enum Platform
    {
        iOS,
        Android,
        Amazon,
        Windows,
        Web,
        Editor,
        Unknown
    }
}
