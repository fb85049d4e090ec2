/*
 * Form factors. Unknown is 0 and NoValue comes last, so numbers differ from the obsolete
 * UnityUtil.FormFactor, where Tablet is 0.
 */
namespace Wellezo.Core.Platform
{
    public enum FormFactor
    {
        Unknown,
        Tablet,
        Phone,
        Desktop,
        NoValue
    }
}
