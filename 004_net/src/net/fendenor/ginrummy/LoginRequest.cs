/*
 * Base login request. Its constructor fills the login command, build number, device id, device
 * token, language code and device-type string from BuildInfo, and starts roster empty. Subclasses
 * add their own credentials on top of these fields.
 */
using net.fendenor.gaminglib.build;
using net.fendenor.gaminglib.util;
using UnityEngine;

namespace net.fendenor.ginrummy
{
	public class LoginRequest : GinRummyRequest
	{
		public string uid;
		public string deviceId;
		public string deviceType;
		public string vers;
		public string deviceToken;
		public string[] roster;
		public string secret;
		public string hash_code;
		public string locale;
		public string payload;

		public LoginRequest()
		{
			command = ProtocolConstants.loginCommand;
			vers = BuildInfo.BuildNumber;
			deviceId = BuildInfo.DeviceUID;
			deviceToken = BuildInfo.DeviceToken;
			locale = BuildInfo.LanguageCode;
			deviceType = GetDeviceType(BuildInfo.DeviceType);
			// Starts as an empty array, not null.
			roster = new string[0];
		}

		/// <summary>
		/// Maps the platform enum to BuildInfo's device-type strings. Any value without a case here
		/// falls back to the Android string, so a new platform enum member also reports as Android
		/// until a case is added.
		/// </summary>
		private string GetDeviceType(net.fendenor.gaminglib.build.DeviceType deviceType)
		{
			switch (deviceType)
			{
				case net.fendenor.gaminglib.build.DeviceType.Android:
					return BuildInfo.ANDROID_DEVICE_TYPE;
				case net.fendenor.gaminglib.build.DeviceType.Iphone:
					return BuildInfo.IPHONE_DEVICE_TYPE;
				case net.fendenor.gaminglib.build.DeviceType.Ipad:
					return BuildInfo.IPAD_DEVICE_TYPE;
				case net.fendenor.gaminglib.build.DeviceType.Amazon:
					return BuildInfo.AMAZON_DEVICE_TYPE;
				default:
					return BuildInfo.ANDROID_DEVICE_TYPE;
			}
		}
	}
}
