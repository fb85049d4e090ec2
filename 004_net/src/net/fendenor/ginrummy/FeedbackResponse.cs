/*
 * Feedback reply carrying a uuid string.
 */
using System;

namespace net.fendenor.ginrummy
{	
	[Serializable]
	public class FeedbackResponse : GinRummyResponse
	{
		public string uuid;
	}
}
