/*
 * Declares the Facebook service: initialization, read-permission login and logout, user and friend
 * queries, app requests and picture URL building. Each operation reports back through a callback,
 * and the error callbacks default to null.
 */
using System.Collections.Generic;
using Facebook.Unity;

namespace net.fendenor.gaminglib.facebook {

  public interface IFacebookService {
    void Init(InitCallback initCallback);

    void ReadLogin(LoginSuccessCallback callback, ErrorCallback errorCallback = null, List<string> extraReadPermissions = null);
    void Logout();

    void RequestUserInfo(string uid, UserRequestSuccessCallback callback, ErrorCallback errorCallback = null);
    void GetInvitableFriends(FriendsSuccessCallback callback, ErrorCallback errorCallback = null);
    void SendAppRequest(string message, OGActionType type, string objectId, string[] uids, string data, string title, AppRequestCallback callback);

    string AccessTokenString { get; }
    string UserId { get; }

    /// <summary>
    /// Width and height are floats and default to 256 each when omitted.
    /// </summary>
    string GetUserPictureUrl(string uid, float width = 256, float height = 256);

    /// <summary>
    /// uids is passed by ref, so an implementation may assign a different list to the caller's
    /// variable.
    /// </summary>
    void GetUninstalledUsers(ref List<string> uids, UserIdsCallback callback);
  }
}
