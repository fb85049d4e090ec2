/*
 * Pooled log entry that keeps a message, its format arguments, a level and a timestamp. It turns
 * them into one output line when the writer thread calls ToString, and Restore clears it before it
 * returns to the pool.
 */
using UnityEngine;
using net.fendenor.gaminglib.pooling;

namespace net.fendenor.gaminglib.logger
{
    class LogMessage : IPoolable
    {
        private object[] arguments;
        private LogType type;
        private string message;
        private string dateText;

        public LogMessage()
        {
        }

        public void Fill(string message, object[] arguments, LogType type, string dateText)
        {
            this.arguments = arguments;
            this.type = type;
            this.message = message;
            this.dateText = dateText;
        }

        public override string ToString()
        {
            string logText = message;
            try
            {
                if (arguments != null && arguments.Length > 0)
                {
                    // If the message does not fit its arguments, string.Format throws and the raw
                    // message is kept.
                    logText = string.Format(message, arguments);
                }
            }
            catch
            {
                if (Application.isEditor)
                {
                    Debug.Log(message);
                }
            }
            
            // The level shows as the first letter of its name, e.g. "date | W | text" for WARNING.
            return string.Format("{0} | {1} | {2}", dateText, type.ToString().Substring(0, 1), logText);
        }

        public void Restore()
        {
            arguments = null;
            type = LogType.DEBUG;
            message = null;
            dateText = null;
        }
    }
}
