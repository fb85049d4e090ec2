/*
 * A serializable record of device and user fields; the device fields are read from BuildInfo when
 * an instance is created.
 */
using System;
using net.fendenor.gaminglib.build;

namespace net.fendenor.ginrummy.analytics
{
	[Serializable]
	public class CustomEventData
	{
		public void SetUserId(long userId)
		{
			this.user_id = userId.ToString();
			// E.g. 12345 sets both ids to "12345", while 0 or -5 sets user_id to that text and
			// fb_id to empty.
			this.fb_id = ((userId > 0L) ? this.user_id : string.Empty);
		}

		public void SetUserId(string userId)
		{
			// A null or non-numeric string is swallowed, leaving both ids as they were.
			try
			{
				long parsedUserId = long.Parse(userId);
				this.SetUserId(parsedUserId);
			}
			catch (Exception)
			{
			}
		}

		public string session_id;

		public string device = BuildInfo.DeviceManufacturer;

		public string device_name = BuildInfo.DeviceModel;

		public string device_version = BuildInfo.OperatingSystem;

		public string product_version = BuildInfo.BuildNumber;

		public bool new_comer = BuildInfo.IsFirstRun;

		public string fb_id;

		public string user_id;

		public string idfa_gps_adid;

		/// <summary>
		/// uuid is empty on Android and null elsewhere; macid is empty on iOS and null elsewhere.
		/// </summary>
		public string uuid = (BuildInfo.isAndroid() ? string.Empty : null);

		public string macid = (BuildInfo.isIOS() ? string.Empty : null);
	}
}
