using net.fendenor.gaminglib.util;

namespace net.fendenor.ginrummy
{
	public class GuestLoginRequest : LoginRequest
	{
		public string guestToken;
		
		//Guests secret key. Different key is used for guests and normal players
		private const string secretKey = "GUEST_SECRET_KEY_PLACEHOLDER";
		
		/// <summary>
		/// The token is the MD5 of the key followed by the uid, so any change to either breaks
		/// guest login.
		/// </summary>
		public string GetGuestToken()
		{
			return CommonUtil.GetMD5FromString(secretKey + uid);
		}
	}
}
