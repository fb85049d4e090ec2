// Stand-in for the Facebook SDK for Unity (Facebook.Unity: FB, AccessToken, the result
// interfaces, HttpMethod, OGActionType). No sign-in service is reached: there is no logged-in
// user and a login is reported as cancelled, unless a test's own call to StandInSetUser names the
// user that the next login signs in. Graph calls answer from that user alone; shares and app
// requests go out as the signed-in user (an app request gets a new request id and goes to the
// friends named, or to none when the player would pick them), and are cancelled with no user.
using System;
using System.Collections.Generic;
using Newtonsoft.Json;

namespace Facebook.Unity
{
    public delegate void InitDelegate();

    public delegate void FacebookDelegate<T>(T result) where T : IResult;

    public enum HttpMethod
    {
        GET,
        /// <summary>
        /// DELETE is not defined here, unlike the SDK's HttpMethod, which also has it.
        /// </summary>
        POST
    }

    // The project names SEND (app requests) and otherwise hands its values on.
    public enum OGActionType
    {
        /// <summary>
        /// The SDK's ASKFOR and TURN values are not defined in this stub.
        /// </summary>
        SEND
    }

    public interface IResult
    {
        string Error { get; }

        IDictionary<string, object> ResultDictionary { get; }

        string RawResult { get; }

        bool Cancelled { get; }
    }

    public interface ILoginResult : IResult
    {
    }

    public interface IGraphResult : IResult
    {
    }

    public interface IShareResult : IResult
    {
    }

    public interface IAppRequestResult : IResult
    {
        string RequestID { get; }

        IEnumerable<string> To { get; }
    }

    public class AccessToken
    {
        public AccessToken(string tokenString, string userId, DateTime expirationTime, IEnumerable<string> permissions, DateTime? lastRefresh)
        {
            TokenString = tokenString;
            UserId = userId;
            ExpirationTime = expirationTime;
            Permissions = permissions;
            LastRefresh = lastRefresh;
        }

        /// <summary>
        /// Any code can set the current token here, whereas the SDK keeps this setter internal to
        /// itself.
        /// </summary>
        public static AccessToken CurrentAccessToken { get; set; }

        public string TokenString { get; private set; }

        public string UserId { get; private set; }

        public DateTime ExpirationTime { get; private set; }

        public IEnumerable<string> Permissions { get; private set; }

        public DateTime? LastRefresh { get; private set; }
    }

    public static class FB
    {
        private static string standInUserId;
        private static string standInFirstName;
        private static string standInLastName;

        public static bool IsInitialized { get; private set; }

        public static bool IsLoggedIn
        {
            get { return AccessToken.CurrentAccessToken != null; }
        }

        // For tests only: the user that the next login signs in (null: logins are cancelled).
        public static void StandInSetUser(string userId, string firstName, string lastName)
        {
            standInUserId = userId;
            standInFirstName = firstName;
            standInLastName = lastName;
        }

        public static void Init(InitDelegate onInitComplete = null)
        {
            // No app id is needed here, and onInitComplete runs before Init returns, where the SDK
            // calls it once initialization has finished.
            IsInitialized = true;
            if (onInitComplete != null)
            {
                onInitComplete();
            }
        }

        public static void LogInWithReadPermissions(IEnumerable<string> permissions = null, FacebookDelegate<ILoginResult> callback = null)
        {
            LogIn(permissions, callback);
        }

        public static void LogInWithPublishPermissions(IEnumerable<string> permissions = null, FacebookDelegate<ILoginResult> callback = null)
        {
            LogIn(permissions, callback);
        }

        // The stand-in user signs in with the permissions asked for, added to those it holds.
        private static void LogIn(IEnumerable<string> permissions, FacebookDelegate<ILoginResult> callback)
        {
            Result result;
            if (standInUserId == null)
            {
                result = Result.MakeCancelled();
            }
            else
            {
                List<string> granted = new List<string>();
                AccessToken current = AccessToken.CurrentAccessToken;
                if (current != null && current.UserId == standInUserId && current.Permissions != null)
                {
                    granted.AddRange(current.Permissions);
                }
                if (permissions != null)
                {
                    foreach (string permission in permissions)
                    {
                        if (!granted.Contains(permission))
                        {
                            granted.Add(permission);
                        }
                    }
                }
                // The token string is made from the user id rather than issued by a server, and it
                // always expires 60 days after the login.
                AccessToken.CurrentAccessToken = new AccessToken("stand-in-token-" + standInUserId, standInUserId, DateTime.Now.AddDays(60), granted, DateTime.Now);
                Dictionary<string, object> values = new Dictionary<string, object>();
                values["user_id"] = standInUserId;
                values["access_token"] = AccessToken.CurrentAccessToken.TokenString;
                result = Result.MakeData(values);
            }
            if (callback != null)
            {
                callback(result);
            }
        }

        public static void LogOut()
        {
            AccessToken.CurrentAccessToken = null;
        }

        // Answers "/me" or "/{id}" (with "?fields=...") with the signed-in user's fields, a friends
        // query with no friends, and "?ids=..." with none of them installed; posts fail.
        public static void API(string query, HttpMethod method, FacebookDelegate<IGraphResult> callback = null, IDictionary<string, string> formData = null)
        {
            Result result;
            AccessToken token = AccessToken.CurrentAccessToken;
            // For "/me?fields=first_name" the path is "me", but friends queries are matched on the
            // whole query, so "/me?fields=friends" gets the empty friends answer.
            string path = query.Split('?')[0].Trim('/');
            if (token == null)
            {
                result = Result.MakeError("No user is logged in.");
            }
            else if (method == HttpMethod.POST)
            {
                // Every POST fails here, where the Graph API would carry it out.
                result = Result.MakeError("The stand-in has no graph to post to.");
            }
            else if (query.Contains("friends"))
            {
                Dictionary<string, object> values = new Dictionary<string, object>();
                Dictionary<string, object> friends = new Dictionary<string, object>();
                friends["data"] = new List<object>();
                values[query.Contains("invitable_friends") ? "invitable_friends" : "friends"] = friends;
                result = Result.MakeData(values);
            }
            else if (path.Length == 0)
            {
                result = Result.MakeData(new Dictionary<string, object>());
            }
            else if (path == "me" || path == token.UserId)
            {
                Dictionary<string, object> values = new Dictionary<string, object>();
                values["id"] = token.UserId;
                // Only id, first_name and last_name come back, whichever fields the query names.
                values["first_name"] = token.UserId == standInUserId ? standInFirstName : string.Empty;
                values["last_name"] = token.UserId == standInUserId ? standInLastName : string.Empty;
                result = Result.MakeData(values);
            }
            else
            {
                result = Result.MakeError("Unknown object: " + path);
            }
            if (callback != null)
            {
                callback(result);
            }
        }

        private static int nextRequestId = 1;

        public static void ShareLink(Uri contentURL = null, string contentTitle = "", string contentDescription = "", Uri photoURL = null, FacebookDelegate<IShareResult> callback = null)
        {
            Result result = Result.MakeCancelled();
            if (IsLoggedIn)
            {
                Dictionary<string, object> values = new Dictionary<string, object>();
                values["id"] = AccessToken.CurrentAccessToken.UserId + "_" + nextRequestId++;
                result = Result.MakeData(values);
            }
            if (callback != null)
            {
                callback(result);
            }
        }

        public static void AppRequest(string message, OGActionType actionType, string objectId, IEnumerable<string> to, string data = "", string title = "", FacebookDelegate<IAppRequestResult> callback = null)
        {
            Result result = Result.MakeCancelled();
            if (IsLoggedIn)
            {
                Dictionary<string, object> values = new Dictionary<string, object>();
                values["request"] = "stand-in-request-" + nextRequestId++;
                values["to"] = new List<string>(to ?? new string[0]);
                result = Result.MakeData(values);
            }
            if (callback != null)
            {
                callback(result);
            }
        }

        private class Result : ILoginResult, IGraphResult, IShareResult, IAppRequestResult
        {
            public string Error { get; private set; }

            public IDictionary<string, object> ResultDictionary { get; private set; }

            public string RawResult { get; private set; }

            public bool Cancelled { get; private set; }

            public string RequestID
            {
                get { return ResultDictionary.ContainsKey("request") ? (string)ResultDictionary["request"] : null; }
            }

            public IEnumerable<string> To
            {
                get { return ResultDictionary.ContainsKey("to") ? (IEnumerable<string>)ResultDictionary["to"] : new string[0]; }
            }

            public static Result MakeCancelled()
            {
                Result result = new Result();
                result.Cancelled = true;
                result.ResultDictionary = new Dictionary<string, object>();
                result.RawResult = "{\"cancelled\":true}";
                return result;
            }

            public static Result MakeError(string error)
            {
                Result result = new Result();
                result.Error = error;
                result.ResultDictionary = new Dictionary<string, object>();
                result.RawResult = string.Empty;
                return result;
            }

            public static Result MakeData(Dictionary<string, object> values)
            {
                Result result = new Result();
                result.ResultDictionary = values;
                result.RawResult = JsonConvert.SerializeObject(values);
                return result;
            }
        }
    }
}
