/*
 * Callback delegate that takes one bool, named failure, and returns nothing.
 */
namespace Wellezo.Core.Net
{
    /// <summary>
    /// Takes a single flag and returns no value.
    /// </summary>
    public delegate void DelayedWebRequest(bool failure);
}
