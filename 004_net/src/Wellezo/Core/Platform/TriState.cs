/*
 * Three-valued flag. False is 0, so default(TriState) is False, not Unknown.
 */
namespace Wellezo.Core.Platform
{
    public enum TriState
    {
        False, True, Unknown
    }
}
