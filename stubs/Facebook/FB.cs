// Stand-in for the Facebook SDK for Unity (Facebook.Unity): FB, AccessToken and the result types.
// It reaches no network: login, token refresh, Graph calls and app links answer only what the caller set up
// through FacebookStandIn; with nothing set up a login is cancelled and a Graph call fails.
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;

namespace Facebook.Unity
{
    public delegate void FacebookDelegate<T>(T result) where T : IResult;
    public delegate void InitDelegate();
    public delegate void HideUnityDelegate(bool isUnityShown);

    public enum HttpMethod { GET, POST, DELETE }

    public class AccessToken
    {
        public AccessToken(string tokenString, string userId, DateTime expirationTime, IEnumerable<string> permissions)
        {
            TokenString = tokenString;
            UserId = userId;
            ExpirationTime = expirationTime;
            Permissions = permissions.ToList();
        }

        public static AccessToken CurrentAccessToken { get; internal set; }
        public string TokenString { get; private set; }
        public DateTime ExpirationTime { get; private set; }
        public IEnumerable<string> Permissions { get; private set; }
        public string UserId { get; private set; }
    }

    public interface IResult
    {
        string Error { get; }
        IDictionary<string, object> ResultDictionary { get; }
        string RawResult { get; }
        bool Cancelled { get; }
    }

    public interface ILoginResult : IResult { AccessToken AccessToken { get; } }
    public interface IAccessTokenRefreshResult : IResult { AccessToken AccessToken { get; } }
    public interface IGraphResult : IResult { }
    public interface IAppLinkResult : IResult { string TargetUrl { get; } }
    public interface IAppRequestResult : IResult { }
    public interface IShareResult : IResult { }

    internal class Result : ILoginResult, IAccessTokenRefreshResult, IGraphResult, IAppLinkResult, IAppRequestResult, IShareResult
    {
        public string Error { get; set; }
        public IDictionary<string, object> ResultDictionary { get; set; }
        public string RawResult { get; set; }
        public bool Cancelled { get; set; }
        public AccessToken AccessToken { get; set; }
        public string TargetUrl { get; set; }

        internal static Result FromJson(string json)
        {
            // Nested JSON values come back as Json.NET JObject or JArray, not as the
            // Dictionary<string, object> and List<object> that the SDK's own JSON parser gives.
            return new Result
            {
                RawResult = json,
                ResultDictionary = JsonConvert.DeserializeObject<Dictionary<string, object>>(json) ?? new Dictionary<string, object>()
            };
        }

        internal static Result Failed(string error)
        {
            return new Result { Error = error, RawResult = JsonConvert.SerializeObject(new { error = error }), ResultDictionary = new Dictionary<string, object>() };
        }
    }

    public static class FB
    {
        public static bool IsInitialized { get; internal set; }
        public static bool IsLoggedIn { get { return AccessToken.CurrentAccessToken != null; } }
        public static string GraphApiVersion { get; set; }

        public static void Init(string appId, string clientToken = null, bool cookie = true, bool logging = true, bool status = true,
            bool xfbml = false, bool frictionlessRequests = true, string authResponse = null, string javascriptSDKLocale = "en_US",
            HideUnityDelegate onHideUnity = null, InitDelegate onInitComplete = null)
        {
            // Init finishes at once here. IsInitialized only reflects whether appId is non-empty,
            // and onInitComplete runs inside the call. The SDK calls it once initialization
            // completes.
            IsInitialized = !string.IsNullOrEmpty(appId);
            if (onInitComplete != null)
                onInitComplete();
        }

        /// <summary>
        /// Does nothing here; the SDK logs an app activation event.
        /// </summary>
        public static void ActivateApp()
        {
        }

        /// <summary>
        /// The permissions are ignored: any login grants FacebookStandIn.Account as it was set up,
        /// whatever was asked for.
        /// </summary>
        public static void LogInWithReadPermissions(IEnumerable<string> permissions = null, FacebookDelegate<ILoginResult> callback = null)
        {
            LogIn(callback);
        }

        public static void LogInWithPublishPermissions(IEnumerable<string> permissions = null, FacebookDelegate<ILoginResult> callback = null)
        {
            LogIn(callback);
        }

        static void LogIn(FacebookDelegate<ILoginResult> callback)
        {
            Result result;
            if (!IsInitialized)
                result = Result.Failed("SDK not initialized");
            else if (FacebookStandIn.Account == null)
                result = new Result { Cancelled = true, RawResult = "{\"cancelled\":true}", ResultDictionary = new Dictionary<string, object> { { "cancelled", true } } };
            else
            {
                AccessToken.CurrentAccessToken = FacebookStandIn.Account;
                result = new Result { AccessToken = FacebookStandIn.Account, RawResult = JsonConvert.SerializeObject(new { access_token = FacebookStandIn.Account.TokenString, user_id = FacebookStandIn.Account.UserId }) };
                result.ResultDictionary = new Dictionary<string, object> { { "access_token", FacebookStandIn.Account.TokenString } };
            }
            if (callback != null)
                callback(result);
        }

        public static void LogOut()
        {
            AccessToken.CurrentAccessToken = null;
        }

        /// <summary>
        /// The method and formData are ignored, and the query must equal a Graph key exactly. No
        /// request is sent.
        /// </summary>
        public static void API(string query, HttpMethod method, FacebookDelegate<IGraphResult> callback = null, IDictionary<string, string> formData = null)
        {
            string answer;
            Result result = IsLoggedIn && FacebookStandIn.Graph.TryGetValue(query, out answer) ? Result.FromJson(answer) : Result.Failed("No answer for " + query);
            if (callback != null)
                callback(result);
        }

        public static void GetAppLink(FacebookDelegate<IAppLinkResult> callback)
        {
            string link = FacebookStandIn.AppLink;
            Result result = link == null ? Result.FromJson("{}") : Result.FromJson(JsonConvert.SerializeObject(new { url = link }));
            callback(result);
        }

        /// <summary>
        /// No dialog opens; the request is only recorded, and the callback hears a cancelled
        /// result.
        /// </summary>
        public static void AppRequest(string message, IEnumerable<string> to = null, IEnumerable<object> filters = null, IEnumerable<string> excludeIds = null,
            int? maxRecipients = null, string data = "", string title = "", FacebookDelegate<IAppRequestResult> callback = null)
        {
            FacebookStandIn.AppRequests.Add(new AppRequest { Message = message, To = to == null ? new string[0] : to.ToArray() });
            if (callback != null)
                callback(Result.FromJson("{\"cancelled\":true}"));
        }

        /// <summary>
        /// No share dialog opens; the callback always hears a cancelled result.
        /// </summary>
        public static void ShareLink(Uri contentURL = null, string contentTitle = "", string contentDescription = "", Uri photoURL = null, FacebookDelegate<IShareResult> callback = null)
        {
            if (callback != null)
                callback(Result.FromJson("{\"cancelled\":true}"));
        }

        public static class Mobile
        {
            /// <summary>
            /// Nothing is fetched from Facebook: the session gets FacebookStandIn.Account, or keeps
            /// its own token when no account is set up.
            /// </summary>
            public static void RefreshCurrentAccessToken(FacebookDelegate<IAccessTokenRefreshResult> callback = null)
            {
                Result result = AccessToken.CurrentAccessToken == null
                    ? Result.Failed("No active session")
                    : new Result { AccessToken = FacebookStandIn.Account ?? AccessToken.CurrentAccessToken, RawResult = "{}", ResultDictionary = new Dictionary<string, object>() };
                if (result.AccessToken != null)
                    AccessToken.CurrentAccessToken = result.AccessToken;
                if (callback != null)
                    callback(result);
            }
        }
    }

    public class AppRequest
    {
        public string Message;
        public string[] To;
    }

    /// <summary>What the stand-in answers: set up by a test or a run, never by game code.</summary>
    public static class FacebookStandIn
    {
        /// <summary>The account a login grants; null means the user cancels the login dialog.</summary>
        public static AccessToken Account;
        /// <summary>Graph answers (JSON) by query.</summary>
        public static readonly Dictionary<string, string> Graph = new Dictionary<string, string>();
        /// <summary>The app link the app was opened with, or null.</summary>
        public static string AppLink;
        /// <summary>The app requests (invitations) the game sent; the user cancels each dialog.</summary>
        public static readonly List<AppRequest> AppRequests = new List<AppRequest>();

        public static void SetUpAccount(string userId, string token, DateTime expirationTime, params string[] permissions)
        {
            Account = new AccessToken(token, userId, expirationTime, permissions);
        }

        public static void Reset()
        {
            Account = null;
            Graph.Clear();
            AppRequests.Clear();
            AppLink = null;
            AccessToken.CurrentAccessToken = null;
            FB.IsInitialized = false;
        }
    }
}
