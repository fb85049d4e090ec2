/*
 * Analytics event payload that adds a native_login field.
 */
using net.fendenor.ginrummy.analytics;

namespace net.fendenor.ginrummy
{
	[System.Serializable]
	public class SuccessConnectEventData : CustomEventData
	{
		public string native_login;
	}
}
