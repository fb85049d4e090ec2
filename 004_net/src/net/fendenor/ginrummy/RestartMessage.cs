/*
 * Restart notice parameters: a time string, a refreshClient string and the remaining seconds.
 */
using System;

namespace net.fendenor.ginrummy
{
	[Serializable]
	public class RestartMessage
	{
		public string time;
		public string refreshClient;
		public int remainingSeconds;
	}
}
