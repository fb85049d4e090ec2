/*
 * Login variant that adds an access token and name; the base constructor fills command and device
 * fields.
 */
using System;
using net.fendenor.gaminglib.util;
using Object = UnityEngine.Object;

namespace net.fendenor.ginrummy
{
	public class FacebookLoginRequest : LoginRequest
	{
		public string accessToken;
		public string name;
	}
}
