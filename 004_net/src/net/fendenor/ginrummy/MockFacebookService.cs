/*
 * Stands in for the Facebook service in tests and answers each request at once, on the caller's
 * thread, with fixed or empty data. MockInit builds the current user from a given uid and must run
 * before login or user-info calls, because both of them read that user. Login installs a fake
 * access token as the SDK's current token. Friend and installed-user queries return empty lists,
 * app requests return a result with no error, and permission checks always pass.
 */
using System;
using strange.extensions.injector.api;
using net.fendenor.gaminglib.logger;
using net.fendenor.gaminglib.facebook;
using Facebook.Unity;
using System.Collections.Generic;
using System.Collections;

namespace net.fendenor.ginrummy
{
	public class MockFacebookService : IFacebookService
	{
		[Inject]
		public UserModel userModel { get; set; }

		public const string ACCESS_TOKEN = "MOCK_ACCESS_TOKEN"; 

		private FacebookUser me;

		/// <summary>
		/// Creates the user that ReadLogin and RequestUserInfo hand back. Only the id varies; the
		/// names and email stay empty.
		/// </summary>
		public void MockInit(string uid) {
			me = new FacebookUser();
			me.id = uid;
			me.first_name = string.Empty;
			me.last_name = string.Empty;
			me.email = string.Empty;
		}

		/// <summary>
		/// The token carries ACCESS_TOKEN, the mock user's id and the read and write permissions.
		/// Both its expiry and its last refresh are set to the current time.
		/// </summary>
		private AccessToken CreateMockAccessToken() {
			List<string> permissions = new List<string>();
			permissions.Add("read");
			permissions.Add("write");
			return new AccessToken(ACCESS_TOKEN, me.id, DateTime.Now, permissions, DateTime.Now);
		}
		#region IFacebookService implementation

		public void Init (InitCallback initCallback)
		{
			initCallback ();
		}

		public void ReadLogin (LoginSuccessCallback callback, ErrorCallback errorCallback = null, List<string> extraReadPermissions = null)
		{
			// The token is set before the callback runs so the callback can read
			// AccessToken.CurrentAccessToken. errorCallback is never called.
			AccessToken.CurrentAccessToken = CreateMockAccessToken ();
			if (callback != null) {
				callback ();
			}
		}

		public void WriteLogin (LoginSuccessCallback callback, ErrorCallback errorCallback = null, List<string> extraWritePermissions = null)
		{
			// Write login behaves exactly like read login; the write permissions are passed along
			// and ignored there.
			ReadLogin (callback, errorCallback, extraWritePermissions);
		}

		public bool IsPermissionGranted (string permissionName)
		{
			return true;
		}

		public void GetFriends (FriendsSuccessCallback callback, ErrorCallback errorCallback = null)
		{
			callback (new List<FacebookUser> ());
		}

		public void GetReadPermission (string permission, PermissionSuccessCallback successCallback, ErrorCallback errorCallback)
		{
			// no-op
		}

		public void Logout ()
		{
			// no-op
		}

		public void RequestUserInfo (string uid, UserRequestSuccessCallback callback, ErrorCallback errorCallback = null)
		{
			// Returns the MockInit user whatever uid is asked for.
			callback (me);
		}

		public void SendOpenGraphPost (OpenGraphPost openGraphPost, OpenGraphCallback openGraphCallback = null)
		{
		}

		public void GetInvitableFriends (FriendsSuccessCallback callback, ErrorCallback errorCallback = null)
		{
			callback (new List<FacebookUser> ());
		}

		public void SendAppRequest(string message, OGActionType type, string objectId, string[] uids, string data, string title, AppRequestCallback callback) {
			callback (new MockAppRequestResult ());
		}

		public string AccessTokenString {
			get {
				return "MockAccessToken";
			}
		}

		public string UserId { 
			get {
				return "MockUserId";
			}
		}
		#endregion

		public string GetUserPictureUrl (string uid, float width = 256, float height = 256)
		{
			return "fake_profile_picture_url";
		}

		public void GetDirectUserPictureUrl (string uid, UserPictureUrlCallback callback, ErrorCallback errorCallback = null, float width = 256f, float height = 256f)
		{
			// Passes the fixed picture URL straight to the callback; errorCallback is unused.
			callback (GetUserPictureUrl (uid, width, height));
		}

		public void GetInstalledUsers (List<string> uids, UserIdsCallback callback)
		{
			callback (new List<string> ());
		}

		#region IFacebookService implementation

		/// <summary>
		/// Leaves the list untouched and never calls the callback.
		/// </summary>
		public void GetUninstalledUsers (ref List<string> uids, UserIdsCallback callback)
		{
			// No-op
		}

		#endregion

		/// <summary>
		/// A fixed successful app request result with an empty error, no recipients and not
		/// cancelled.
		/// </summary>
		private class MockAppRequestResult : IAppRequestResult {
			public string RequestID { get { return "0"; } }

			public IEnumerable<string> To { get { return new string[0]; } set { } }

			public string Error { get { return string.Empty; } }

			public IDictionary<string, object> ResultDictionary { get { return new Dictionary<string, object> (); } }

			public string RawResult { get { return string.Empty; } }

			public bool Cancelled { get { return false; } }
		}
	}
}
