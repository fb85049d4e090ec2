/*
 * Log sink that receives a level, a name, a message and an optional exception.
 */
namespace Wellezo.Core.ZLogger
{
    public interface IAppender
    {
        /// <summary>
        /// The exception parameter defaults to null, so callers may leave it out.
        /// </summary>
        void WriteMessage(LogLevel level, string name, string message, System.Exception e = null);
    }
}
