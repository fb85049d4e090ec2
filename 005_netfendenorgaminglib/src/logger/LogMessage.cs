/*
 * Holds one pooled log entry: Fill sets it before it is queued, ToString formats it as "date |
 * type letter | message", and Restore clears it for reuse.
 */
using net.fendenor.gaminglib.pooling;
using UnityEngine;

namespace net.fendenor.gaminglib.logger
{
	internal class LogMessage :IPoolable
	{
		private LogType _type;
		private string _message;
		private string _dateText;

		public LogMessage ()
		{
		}

		public void Fill (string message, LogType type, string dateText)
		{
			_type = type;
			_message = message;
			_dateText = dateText;
		}

		public override string ToString ()
		{
			// Only the first character of the type name is kept, for example Error becomes "E".
			return string.Format ("{0} | {1} | {2}", _dateText,
                _type.ToString ()[0], _message ?? string.Empty);
		}

		public void Restore ()
		{
			_type = LogType.Debug;
			_message = null;
			_dateText = null;
		}
	}
}
