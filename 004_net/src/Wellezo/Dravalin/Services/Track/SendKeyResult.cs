/*
 * Holds either a send key or an ErrorInfo passed to the Result base.
 */
using Wellezo.Core.Util;

namespace Wellezo.Dravalin.Services.Track
{
    public class SendKeyResult : Result
    {
        public SendKeyResult(string sendKey)
        {
            SendKey = sendKey;
        }
        /// <summary>
        /// SendKey stays null on this error path.
        /// </summary>
        public SendKeyResult(ErrorInfo error) : base (error)
        {

        }
        public string SendKey { get; private set; }
    }
}
