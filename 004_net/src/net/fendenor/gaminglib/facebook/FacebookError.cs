/*
 * Carries the outcome of a failed Facebook call: one of the numeric codes 120 to 127 below and an
 * optional text, which FacebookService fills with the SDK's error message.
 */
namespace net.fendenor.gaminglib.facebook
{
	public class FacebookError
	{
		public const int kErrorFacebookSdk = 120;
		public const int kErrorAlreadyLoggedIn = 121;
		public const int kErrorUninitializedFacebook = 122;
		public const int kErrorNotLoggedIn = 123;
		public const int kErrorLoginUnsuccessful = 124;
		public const int kErrorEmptyResponse = 125;
		public const int kErrorHttp = 126;
		public const int kErrorCancelled = 127;

		public FacebookError(int errorCode, string errorText = null)
		{
			this.errorCode = errorCode;
			this.errorText = errorText;
		}

		public int errorCode { get; private set; }

		public string errorText { get; private set; }
	}
}
