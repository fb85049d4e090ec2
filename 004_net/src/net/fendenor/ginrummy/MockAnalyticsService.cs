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
	}
}
