/*
 * Callback types for Facebook operations: the success callbacks carry the user, friends, user ids,
 * picture URL or raw SDK result, and ErrorCallback carries a FacebookError.
 */
using System.Collections.Generic;
using Facebook.Unity;

namespace net.fendenor.gaminglib.facebook {

  public delegate void LoginSuccessCallback();
  public delegate void UserRequestSuccessCallback(FacebookUser user);
  public delegate void PermissionSuccessCallback();
  public delegate void InitCallback();
  /// <summary>
  /// Hands on the Facebook SDK graph result as it came, unparsed.
  /// </summary>
  public delegate void OpenGraphCallback(IGraphResult graphResult);
  public delegate void AppRequestCallback(IAppRequestResult appResult);
  public delegate void FriendsSuccessCallback(List<FacebookUser> friends);
  public delegate void UserIdsCallback(List<string> userIds);
  public delegate void ErrorCallback(FacebookError error);
  public delegate void UserPictureUrlCallback(string pictureUrl);
}
