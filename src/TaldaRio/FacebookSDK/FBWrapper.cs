/*
 * Gives the game one static entry point to the Facebook Unity SDK, and each method hands its
 * arguments unchanged to the matching FB call. The token properties read
 * AccessToken.CurrentAccessToken on every access and return null while there is no token, for
 * example before login or after LogOut. Init is meant to run first, with FBSettingsWrapper
 * supplying its constant flags, since the SDK expects its other calls only after initialization
 * has completed and onInitComplete has fired.
 */
using System;
using System.Collections.Generic;
using Facebook.Unity;

namespace TaldaRio.FacebookSDK
{
    /// <summary>
    /// The game's single entry to the Facebook SDK
    /// </summary>
    public static class FBWrapper
    {
        public static bool IsInitialized { get { return FB.IsInitialized; } }

        public static bool IsLoggedIn { get { return FB.IsLoggedIn; } }

        public static string UserId
        {
            // Null when there is no current token, so a caller has to handle null rather than an
            // empty id.
            get { return AccessToken.CurrentAccessToken != null ? AccessToken.CurrentAccessToken.UserId : null; }
        }

        public static string TokenString
        {
            get { return AccessToken.CurrentAccessToken != null ? AccessToken.CurrentAccessToken.TokenString : null; }
        }

        public static IEnumerable<string> Permissions
        {
            // Null rather than an empty sequence when there is no token.
            get { return AccessToken.CurrentAccessToken != null ? AccessToken.CurrentAccessToken.Permissions : null; }
        }

        /// <summary>
        /// Write-only: the value is stored in the SDK and nothing here reads it back.
        /// </summary>
        public static string GraphApiVersion
        {
            set { FB.GraphApiVersion = value; }
        }

        /// <summary>
        /// The arguments keep the same order as FB.Init; the boolean ones usually come from
        /// FBSettingsWrapper.
        /// </summary>
        public static void Init(string appId, string clientToken, bool cookie, bool logging, bool status, bool xfbml, bool frictionlessRequests,
            string authResponse, string jsLocale, HideUnityDelegate onHideUnity, InitDelegate onInitComplete)
        {
            FB.Init(appId, clientToken, cookie, logging, status, xfbml, frictionlessRequests, authResponse, jsLocale, onHideUnity, onInitComplete);
        }

        public static void ActivateApp()
        {
            FB.ActivateApp();
        }

        public static void API(string query, HttpMethod method, FacebookDelegate<IGraphResult> callback, IDictionary<string, string> formData)
        {
            FB.API(query, method, callback, formData);
        }

        public static void GetAppLink(FacebookDelegate<IAppLinkResult> callback)
        {
            FB.GetAppLink(callback);
        }

        public static void LogInWithReadPermissions(IEnumerable<string> permissions, FacebookDelegate<ILoginResult> callback)
        {
            FB.LogInWithReadPermissions(permissions, callback);
        }

        public static void LogInWithPublishPermissions(IEnumerable<string> permissions, FacebookDelegate<ILoginResult> callback)
        {
            FB.LogInWithPublishPermissions(permissions, callback);
        }

        public static void LogOut()
        {
            FB.LogOut();
        }

        /// <summary>
        /// A null maxRecipients is forwarded as null, so any limit is left to the SDK.
        /// </summary>
        public static void AppRequest(string message, IEnumerable<string> to, IEnumerable<object> filters, IEnumerable<string> excludeIds,
            int? maxRecipients, string data, string title, FacebookDelegate<IAppRequestResult> callback)
        {
            FB.AppRequest(message, to, filters, excludeIds, maxRecipients, data, title, callback);
        }

        public static void ShareLink(Uri contentURL, string contentTitle, string contentDescription, Uri photoURL, FacebookDelegate<IShareResult> callback)
        {
            FB.ShareLink(contentURL, contentTitle, contentDescription, photoURL, callback);
        }

        /// <summary>
        /// Goes through FB.Mobile, the SDK's mobile-only API, unlike the other calls here.
        /// </summary>
        public static void RefreshCurrentAccessToken(FacebookDelegate<IAccessTokenRefreshResult> callback)
        {
            FB.Mobile.RefreshCurrentAccessToken(callback);
        }
    }

    /// <summary>
    /// The FB.Init options the game starts the SDK with
    /// </summary>
    public static class FBSettingsWrapper
    {
        /// <summary>
        /// Each property is a constant, so every read gives the same flag; among these, only Xfbml
        /// is false.
        /// </summary>
        public static bool Cookie { get { return true; } }
        public static bool Logging { get { return true; } }
        public static bool Status { get { return true; } }
        public static bool Xfbml { get { return false; } }
        public static bool FrictionlessRequests { get { return true; } }
    }
}
