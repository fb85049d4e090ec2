/*
 * Stands in for the analytics service in tests: every call is accepted and ignored, and the deep
 * link lookup returns an empty string, so nothing is tracked or sent.
 */
using net.fendenor.ginrummy.analytics;

namespace net.fendenor.ginrummy
{
	public class MockAnalyticsService : IAnalyticsService
	{
		public MockAnalyticsService ()
		{
			
		}

		public void StartServiceInMode ()
		{
		}

		public void TrackEvent (string key, string amount = null, string currency = null, string transactionId = null, bool onlyFirstTime = false)
		{
		}

		public string GetDeepLinkUrl ()
		{
			return string.Empty;
		}

		public void SendEvent (string eventName, string level, string value, string step = null, string id = null, string type = null, string customData = null)
		{
		}
	}
}
