/*
 * Declares the Facebook operations built on Facebook.Unity: initialization, read and write logins,
 * user and friend queries, Open Graph posts, app requests and picture URLs. Most results come back
 * through delegate callbacks rather than return values, and the error callbacks are often
 * optional.
 */
using System;
using System.Collections.Generic;
using Facebook.Unity;

namespace net.fendenor.gaminglib.facebook {

    public interface IFacebookService {
        void Init(InitCallback initCallback);

        /// <summary>
        /// Read and write logins are separate entry points, and each takes an optional list of
        /// extra permissions that may be left null.
        /// </summary>
        void ReadLogin(LoginSuccessCallback callback, ErrorCallback errorCallback = null,
            List<string> extraReadPermissions = null);

        void WriteLogin(LoginSuccessCallback callback, ErrorCallback errorCallback = null,
            List<string> extraWritePermissions = null);

        void Logout();

        void RequestUserInfo(string uid, UserRequestSuccessCallback callback, ErrorCallback errorCallback = null);

        void GetFriends(FriendsSuccessCallback callback, ErrorCallback errorCallback = null);

        void GetInvitableFriends(FriendsSuccessCallback callback, ErrorCallback errorCallback = null);

        void SendOpenGraphPost(OpenGraphPost openGraphPost, OpenGraphCallback openGraphCallback = null);

        void GetReadPermission(string permission, PermissionSuccessCallback successCallback, ErrorCallback errorCallback);

        bool IsPermissionGranted(string permissionName);

        void SendAppRequest(string message, OGActionType type, string objectId, string[] uids, string data, string title,
            AppRequestCallback callback);

        string AccessTokenString { get; }

        string UserId { get; }

        /// <summary>
        /// Returns the URL directly, while GetDirectUserPictureUrl delivers it through a callback.
        /// Both default to a 256 by 256 size.
        /// </summary>
        string GetUserPictureUrl(string uid, float width = 256f, float height = 256f);

        void GetDirectUserPictureUrl(string uid, UserPictureUrlCallback callback, ErrorCallback errorCallback = null, float width = 256f,
            float height = 256f);

        void GetInstalledUsers(List<String> uids, UserIdsCallback callback);

        /// <summary>
        /// Unlike GetInstalledUsers, this takes the list by ref, so an implementation may replace
        /// the caller's list variable.
        /// </summary>
        void GetUninstalledUsers(ref List<String> uids, UserIdsCallback callback);
    }
}
