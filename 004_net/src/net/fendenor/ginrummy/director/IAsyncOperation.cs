/*
 * Declares a completion flag and a float progress value.
 */
namespace net.fendenor.ginrummy.director
{
    public interface IAsyncOperation
    {
        bool isDone { get; }
        float progress { get; }
    }
}
