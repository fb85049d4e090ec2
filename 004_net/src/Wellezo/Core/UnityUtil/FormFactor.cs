/*
 * Obsolete form factors: Tablet is 0 and Phone is 1. Core.Platform.FormFactor puts Unknown at 0,
 * so convert between them by name, not by number.
 */
using System;

namespace Wellezo.Core.UnityUtil
{
    [Obsolete("Use Core.Platform.FormFactor class instead")]
    public enum FormFactor
    {
        Tablet,
        Phone
    }
}
