/*
 * Wraps the Facebook Unity SDK for the game: initialising it, logging in with read or publish
 * permissions, and sending Graph API requests for user data, friends, pictures, installed users
 * and Open Graph posts. Requests go through FB with an anonymous callback, and results come back
 * asynchronously to caller-supplied delegates; most failures are mapped to FacebookError codes and
 * logged through the injected logger. Login state is never stored here: methods read FB.IsLoggedIn
 * and AccessToken.CurrentAccessToken each time, so Init must have completed before logging in or
 * querying. JSON replies are parsed with JsonUtility into the serializable classes declared below,
 * whose field names match the requested Graph fields.
 */
using System;
using System.Collections.Generic;
using System.Text;
using Facebook.Unity;
using net.fendenor.gaminglib.logger;
using UnityEngine;

namespace net.fendenor.gaminglib.facebook
{
    public class FacebookService : IFacebookService
    {
        /// <summary>
        /// Appended after "/" + uid in RequestUserInfo, so a uid of "me" gives
        /// "/me?fields=id,first_name,last_name,email"; these names match FacebookUser's fields.
        /// </summary>
        const string userInfoRequest = "?fields=id,first_name,last_name,email";
        /// <summary>
        /// Both friend queries nest the list under a field whose name matches
        /// FacebookFriendsResponse (friends or invitable_friends), which is how InternalGetFriends
        /// tells the two replies apart after parsing.
        /// </summary>
        const string friendsRequest = "/me?fields=friends.limit(5000).fields(first_name,last_name,id)";
        /// <summary>
        /// Filled as uid, width, height; redirect=false makes the Graph API answer with JSON
        /// holding the picture's url, which GetDirectUserPictureUrl parses as PictureUrlResponse.
        /// </summary>
        const string userPictureRequest = "/{0}/picture?redirect=false&width={1}&height={2}";
        const string invitableFriendsRequest = "/me?fields=invitable_friends.limit(100).fields(first_name,last_name,id,picture.width(140).height(140))";
        /// <summary>
        /// Filled as uid, width, height by GetUserPictureUrl, which needs neither a Graph call nor
        /// a login.
        /// </summary>
        const string userPictureUrl = "https://graph.facebook.com/{0}/picture?width={1}&height={2}";
        /// <summary>
        /// Base of the object URLs built by GetOpenGraphObjectValue, followed by the action name,
        /// "/" and the object name.
        /// </summary>
        const string openGraphUrl = "https://cardgame.example/static/og/";
        /// <summary>
        /// CheckAccessToken logs out when a login error's text contains this code, which the Graph
        /// API uses for invalid or expired access tokens.
        /// </summary>
        const string accessTokenExpiredErrorCode = "190";

        /// <summary>
        /// Copied, never modified, at each ReadLogin call before the extra permissions are
        /// appended; duplicates are not removed.
        /// </summary>
        List<string> defaultReadPermissions = new List<string>
        {
            "public_profile",
            "email",
            "user_friends"
        };

        /// <summary>
        /// Base list for WriteLogin, copied the same way.
        /// </summary>
        List<string> defaultWritePermissions = new List<string>
        {
            "publish_actions"
        };

        /// <summary>
        /// Filled by dependency injection; the logging calls below expect it to be set before any
        /// SDK callback fires.
        /// </summary>
        [Inject] public IPeakLogger logger { get; set; }

        #region IFacebookService implementation

        /// <summary>
        /// Calls initCallback at once when the SDK is already initialised, otherwise after FB.Init
        /// completes; a null callback is allowed in both cases.
        /// </summary>
        public void Init(InitCallback initCallback)
        {
            if (FB.IsInitialized)
            {
                if (initCallback != null)
                {
                    initCallback();
                }
            }
            else
            {
                FB.Init(delegate
                {
                    if (initCallback != null)
                    {
                        initCallback();
                    }
                });
            }
        }

        /// <summary>
        /// Logs in with the default read permissions plus any extras and reports one outcome: an
        /// SDK error (kErrorFacebookSdk with the SDK text), a cancel (kErrorCancelled), success if
        /// FB.IsLoggedIn holds afterwards, otherwise kErrorLoginUnsuccessful. Both callbacks may be
        /// null.
        /// </summary>
        public void ReadLogin(LoginSuccessCallback callback, ErrorCallback errorCallback = null, List<string> extraReadPermissions = null)
        {
            List<string> permissions = new List<string>(defaultReadPermissions);
            if (extraReadPermissions != null)
            {
                permissions.AddRange(extraReadPermissions);
            }

            FB.LogInWithReadPermissions(permissions, delegate (ILoginResult readLoginResult)
            {
                if (readLoginResult.Error != null)
                {
                    // Runs before the error callback, so an expired-token error has already logged
                    // the user out when the caller reacts.
                    CheckAccessToken(readLoginResult);
                    logger.I("Read Login Error: " + readLoginResult.Error);
                    if (errorCallback != null)
                    {
                        errorCallback(new FacebookError(FacebookError.kErrorFacebookSdk, readLoginResult.Error));
                    }

                    return;
                }

                // Checked only after Error, so a result carrying both reports the SDK error.
                if (readLoginResult.Cancelled)
                {
                    logger.I("Read Login Error: Cancelled");
                    if (errorCallback != null)
                    {
                        errorCallback(new FacebookError(FacebookError.kErrorCancelled));
                    }

                    return;
                }

                // A result with neither error nor cancel can still leave the user logged out; that
                // case becomes kErrorLoginUnsuccessful.
                if (FB.IsLoggedIn)
                {
                    if (callback != null)
                    {
                        callback();
                    }
                    return;
                }
                else
                {
                    if (errorCallback != null)
                    {
                        errorCallback(new FacebookError(FacebookError.kErrorLoginUnsuccessful));
                    }
                    return;
                }
            });
        }

        /// <summary>
        /// Asks for publish permissions on top of the read login; failures are reported as in
        /// ReadLogin.
        /// </summary>
        public void WriteLogin(LoginSuccessCallback callback, ErrorCallback errorCallback = null, List<string> extraWritePermissions = null)
        {
            List<string> permissions = new List<string>(defaultWritePermissions);
            if (extraWritePermissions != null)
            {
                permissions.AddRange(extraWritePermissions);
            }

            FB.LogInWithPublishPermissions(permissions, delegate (ILoginResult writeLoginResult)
            {
                if (writeLoginResult.Error != null)
                {
                    CheckAccessToken(writeLoginResult);
                    logger.I("Write Login Error: " + writeLoginResult.Error);
                    if (errorCallback != null)
                    {
                        errorCallback(new FacebookError(FacebookError.kErrorFacebookSdk, writeLoginResult.Error));
                    }
                    return;
                }

                // Unlike ReadLogin, the cancel and not-logged-in cases share one branch; the code
                // passed still tells them apart, with kErrorCancelled taking precedence.
                if (writeLoginResult.Cancelled || !FB.IsLoggedIn)
                {
                    logger.I("Write Login Error: Cancelled");
                    if (errorCallback != null)
                    {
                        errorCallback(new FacebookError(writeLoginResult.Cancelled ? FacebookError.kErrorCancelled : FacebookError.kErrorLoginUnsuccessful));
                    }
                    return;
                }

                if (callback != null)
                {
                    callback();
                }
            });
        }

        /// <summary>
        /// A permission already granted calls back at once; otherwise it is asked for through a
        /// read login.
        /// </summary>
        public void GetReadPermission(string permission, PermissionSuccessCallback successCallback, ErrorCallback errorCallback)
        {
            if (IsPermissionGranted(permission))
            {
                if (successCallback != null)
                {
                    successCallback();
                }
                return;
            }

            // The grant is checked again after the login because the login can succeed while the
            // user declines this one permission; login failures reach errorCallback directly with
            // ReadLogin's codes.
            ReadLogin(delegate
            {
                if (IsPermissionGranted(permission))
                {
                    if (successCallback != null)
                    {
                        successCallback();
                    }
                }
                else if (errorCallback != null)
                {
                    errorCallback(new FacebookError(FacebookError.kErrorLoginUnsuccessful, "Permission not granted: " + permission));
                }
            }, errorCallback, new List<string> { permission });
        }

        /// <summary>
        /// Exact, case-sensitive match against the current token's permission list; false when
        /// there is no token or it carries no list.
        /// </summary>
        public bool IsPermissionGranted(string permissionName)
        {
            AccessToken token = AccessToken.CurrentAccessToken;
            if (token == null || token.Permissions == null)
            {
                return false;
            }
            foreach (string permission in token.Permissions)
            {
                if (permission == permissionName)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Only called with a result whose Error is non-null, as both login callbacks check that
        /// first; Contains matches the code anywhere in the text.
        /// </summary>
        void CheckAccessToken(ILoginResult readLoginResult)
        {
            if (readLoginResult.Error.Contains(accessTokenExpiredErrorCode))
            {
                Logout();
            }
        }

        /// <summary>
        /// Does nothing when no user is logged in.
        /// </summary>
        public void Logout()
        {
            if (FB.IsLoggedIn)
            {
                FB.LogOut();
            }
        }

        /// <summary>
        /// Fails at once with kErrorNotLoggedIn when no user is logged in, without sending a
        /// request; otherwise the raw reply is parsed into FacebookUser.
        /// </summary>
        public void RequestUserInfo(string uid, UserRequestSuccessCallback callback, ErrorCallback errorCallback = null)
        {
            if (!FB.IsLoggedIn)
            {
                logger.I("User not logged in");
                if (errorCallback != null)
                {
                    errorCallback(new FacebookError(FacebookError.kErrorNotLoggedIn));
                }
                return;
            }

            string request = "/" + uid + userInfoRequest;
            FB.API(request, HttpMethod.GET, delegate (IGraphResult result)
            {
                if (result.Error != null)
                {
                    logger.I("User request error: " + result.Error);
                    if (errorCallback != null)
                    {
                        errorCallback(new FacebookError(FacebookError.kErrorFacebookSdk, result.Error));
                    }
                    return;
                }

                if (result.Cancelled)
                {
                    logger.I("User request error: Cancelled");
                    if (errorCallback != null)
                    {
                        errorCallback(new FacebookError(FacebookError.kErrorCancelled));
                    }
                    return;
                }

                // JsonUtility maps the reply's id, first_name, last_name and email onto the
                // same-named fields; picture is not among the requested fields.
                FacebookUser user = JsonUtility.FromJson<FacebookUser>(result.RawResult);
                if (callback != null)
                {
                    callback(user);
                }
            });
        }

        /// <summary>
        /// Shares InternalGetFriends with GetInvitableFriends; only the request string differs.
        /// </summary>
        public void GetFriends(FriendsSuccessCallback callback, ErrorCallback errorCallback = null)
        {
            InternalGetFriends(friendsRequest, callback, errorCallback);
        }

        /// <summary>
        /// Posts the action on the object's Open Graph page, e.g. "me/ginrummy:win" with the
        /// object "opponent" and its URL.
        /// </summary>
        public void SendOpenGraphPost(OpenGraphPost openGraphPost, OpenGraphCallback openGraphCallback = null)
        {
            // The form holds one field named after the object, valued with its URL from
            // GetOpenGraphObjectValue, plus fb:explicitly_shared only for explicit posts.
            var formData = new Dictionary<string, string>();
            formData[openGraphPost.objectName] = GetOpenGraphObjectValue(openGraphPost.actionName, openGraphPost.objectName, openGraphPost.parameters);
            if (openGraphPost.isExplicit)
            {
                formData["fb:explicitly_shared"] = "true";
            }
            string request = "me/" + openGraphPost.gameName + ":" + openGraphPost.actionName;
            // openGraphCallback receives the result whether or not it carries an error; the error
            // is only logged here, so the caller must inspect result.Error itself.
            FB.API(request, HttpMethod.POST, delegate (IGraphResult result)
            {
                if (result.Error != null)
                {
                    logger.I("Open graph post error: " + result.Error);
                }
                if (openGraphCallback != null)
                {
                    openGraphCallback(result);
                }
            }, formData);
        }

        /// <summary>
        /// Asks the Graph API where the picture is, instead of building the redirecting address
        /// that GetUserPictureUrl gives.
        /// </summary>
        public void GetDirectUserPictureUrl(string uid, UserPictureUrlCallback callback, ErrorCallback errorCallback = null, float width = 256f, float height = 256f)
        {
            // No login check is made before this request; width and height are formatted as plain
            // numbers, so the defaults give width=256&height=256.
            string request = string.Format(userPictureRequest, uid, width, height);
            FB.API(request, HttpMethod.GET, delegate (IGraphResult result)
            {
                // Parsing is skipped on an SDK error; a reply that parses but has no data or an
                // empty url also fails, and then the error text passed on is null.
                PictureUrlResponse response = result.Error == null ? JsonUtility.FromJson<PictureUrlResponse>(result.RawResult) : null;
                if (response == null || response.data == null || string.IsNullOrEmpty(response.data.url))
                {
                    logger.I("User picture request error: " + result.Error);
                    if (errorCallback != null)
                    {
                        errorCallback(new FacebookError(FacebookError.kErrorFacebookSdk, result.Error));
                    }
                    return;
                }

                if (callback != null)
                {
                    callback(response.data.url);
                }
            });
        }

        public void GetInvitableFriends(FriendsSuccessCallback callback, ErrorCallback errorCallback = null)
        {
            // The error callback is forwarded, so failures here reach the caller.
            InternalGetFriends(invitableFriendsRequest, callback, errorCallback);
        }

        /// <summary>
        /// Forwards the SDK result unchanged; callback is invoked without a null check, so it must
        /// be supplied.
        /// </summary>
        public void SendAppRequest(string message, OGActionType type, string objectId, string[] uids, string data, string title, AppRequestCallback callback)
        {
            FB.AppRequest(message, type, objectId, uids, data, title, delegate (IAppRequestResult result)
            {
                callback(result);
            });
        }

        /// <summary>
        /// Null until the SDK holds a current access token, e.g. before login.
        /// </summary>
        public string AccessTokenString
        {
            get
            {
                if (AccessToken.CurrentAccessToken != null)
                {
                    return AccessToken.CurrentAccessToken.TokenString;
                }
                else
                {
                    return null;
                }
            }
        }

        /// <summary>
        /// Same rule as AccessTokenString: null without a current token.
        /// </summary>
        public string UserId
        {
            get
            {
                if (AccessToken.CurrentAccessToken != null)
                {
                    return AccessToken.CurrentAccessToken.UserId;
                }
                else
                {
                    return null;
                }
            }
        }

        /// <summary>
        /// Builds the address locally; for uid "42" and the defaults the path part is
        /// /42/picture?width=256&amp;height=256.
        /// </summary>
        public string GetUserPictureUrl(string uid, float width = 256, float height = 256)
        {
            return string.Format(userPictureUrl, uid, width, height);
        }

        /// <summary>
        /// Appends parameters as key=value pairs joined by "&amp;" in the dictionary's enumeration
        /// order, then replaces spaces with %20; only spaces are replaced. E.g. action "win",
        /// object "opponent", {score: "10 pts"} gives the base followed by
        /// win/opponent?score=10%20pts.
        /// </summary>
        public string GetOpenGraphObjectValue(string actionName, string objectName, Dictionary<string, string> parameters)
        {
            string url = openGraphUrl + actionName + "/" + objectName;
            if (parameters == null || parameters.Count == 0)
            {
                return url;
            }

            url += "?";
            // Counts pairs so that "&" goes between pairs and never before the first one.
            int i = 0;
            foreach (KeyValuePair<string, string> keyval in parameters)
            {
                if (i != 0)
                {
                    url += "&";
                }

                i++;
                url += keyval.Key + "=" + keyval.Value;
            }

            url = url.Replace(" ", "%20");

            return url;
        }
        #endregion

        #region Private methods

        /// <summary>
        /// Shared by both friend queries: after the login and error checks, a non-empty friends
        /// list is returned, otherwise the invitable_friends list, or null when neither exists; so
        /// an empty friends reply reaches the callback as null rather than as an error.
        /// </summary>
        void InternalGetFriends(string request, FriendsSuccessCallback callback, ErrorCallback errorCallback = null)
        {
            if (!FB.IsLoggedIn)
            {
                logger.I("User not logged in");
                if (errorCallback != null)
                {
                    errorCallback(new FacebookError(FacebookError.kErrorNotLoggedIn));
                }
                return;
            }

            FB.API(request, HttpMethod.GET, delegate (IGraphResult result)
            {
                if (result.Error != null)
                {
                    logger.I("Get friends error: " + result.Error);
                    if (errorCallback != null)
                    {
                        errorCallback(new FacebookError(FacebookError.kErrorFacebookSdk, result.Error));
                    }
                    return;
                }

                FacebookFriendsResponse response = JsonUtility.FromJson<FacebookFriendsResponse>(result.RawResult);
                if (response.friends != null && response.friends.data != null && response.friends.data.Count > 0)
                {
                    if (callback != null)
                    {
                        callback(response.friends.data);
                    }
                }
                else if (callback != null)
                {
                    callback(response.invitable_friends != null ? response.invitable_friends.data : null);
                }
            });
        }

        /// <summary>
        /// Sends one "?ids=..." Graph request and returns the keys of the result dictionary as ids.
        /// The callback is never called when it is null, the list is null or empty, no user is
        /// logged in, or the request fails; these cases are at most logged.
        /// </summary>
        public void GetInstalledUsers(List<string> uids, UserIdsCallback callback)
        {
            if (callback == null || uids == null || uids.Count == 0)
            {
                return;
            }

            if (!FB.IsLoggedIn)
            {
                logger.W("Facebook user not logged in.");
                return;
            }

            // The first id is written without a comma so the loop can prefix each later one, e.g.
            // [10, 20, 30] gives ?ids=10,20,30.
            var requestURL = new StringBuilder("?ids=").Append(uids[0]);
            for (int i = 1; i < uids.Count; ++i)
            {
                requestURL.Append(",").Append(uids[i]);
            }

            FB.API(requestURL.ToString(), HttpMethod.GET, (result) =>
            {
                if (result.Error != null)
                {
                    logger.W("Get installed users error: " + result.Error);
                    return;
                }

                callback(new List<string>(result.ResultDictionary.Keys));
            });
        }

        /// <summary>
        /// Removes the installed ids from the list passed in, which is the caller's own list object
        /// modified in place, then calls back with it. As it goes through GetInstalledUsers,
        /// nothing is called back on empty input, logout or failure.
        /// </summary>
        public void GetUninstalledUsers(ref List<string> uids, UserIdsCallback callback)
        {
            var users = uids;
            GetInstalledUsers(users, (List<string> installedUids) =>
            {
                for (int i = 0; i < installedUids.Count; ++i)
                {
                    // List.Remove drops only the first match, so an id present twice in uids keeps
                    // one copy.
                    users.Remove(installedUids[i]);
                }

                callback(users);

            });
        }

        #endregion
    }

    /// <summary>
    /// Field names match the Graph JSON keys because JsonUtility maps public fields by name;
    /// picture is among the fields of the invitable friends query.
    /// </summary>
    [Serializable]
    public class FacebookUser
    {
        public string first_name;
        public string last_name;
        public string id;
        public string email;
        public ProfilePictureData picture;
    }

    /// <summary>
    /// Mirrors the Graph picture object, whose fields sit under data.
    /// </summary>
    [Serializable]
    public class ProfilePictureData
    {
        public ProfilePictureFields data;
    }

    [Serializable]
    public class ProfilePictureFields
    {
        public int height;
        public int width;
        public bool is_silhouette;
        public string url;
    }

    /// <summary>
    /// One shape for both friend queries: only the field named in the request is present in the
    /// reply, so InternalGetFriends checks each.
    /// </summary>
    [Serializable]
    class FacebookFriendsResponse
    {
        public FriendList friends;
        public FriendList invitable_friends;

        public FacebookFriendsResponse()
        {
            friends = null;
            invitable_friends = null;
        }
    }

    [Serializable]
    class FriendList
    {
        public List<FacebookUser> data;

        public FriendList()
        {
            data = null;
        }
    }

    /// <summary>
    /// Shape of the picture reply read by GetDirectUserPictureUrl, which takes the address from
    /// data.url.
    /// </summary>
    [Serializable]
    class PictureUrlResponse
    {
        public PictureData data;

        public PictureUrlResponse()
        {
            data = null;
        }
    }

    [Serializable]
    class PictureData
    {
        public int height;
        public int width;
        public bool is_silhouette;
        public string url;

        public PictureData()
        {
            height = 0;
            width = 0;
            is_silhouette = false;
            url = null;
        }
    }

    /// <summary>
    /// Input to SendOpenGraphPost: gameName and actionName form the request path, objectName and
    /// parameters the object URL, isExplicit the explicit-share flag.
    /// </summary>
    public class OpenGraphPost
    {
        public string gameName;
        public string actionName;
        public string objectName;
        public bool isExplicit;
        public Dictionary<string, string> parameters;

        public OpenGraphPost(string gameName, string actionName, string objectName, Dictionary<string, string> parameters = null, bool isExplicit = false)
        {
            this.gameName = gameName;
            this.actionName = actionName;
            this.objectName = objectName;
            this.parameters = parameters;
            this.isExplicit = isExplicit;
        }
    }
}
