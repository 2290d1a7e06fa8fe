/*
 * Obtains a usable Facebook access token and exchanges it with the game server for Talsavik
 * credentials. WithLoggedInAccount makes sure the SDK is initialized, then either reuses the
 * current session or runs a Facebook login and validates the token it gets. ValidateTokenResult
 * and TryRefreshToken call each other, so an expired login result gets at most one refresh.
 * RequestCredentials and MatchFacebookAccount send the token, its expiry and BaseAuthentication's
 * extra parameters to the server, optionally with a Talsavik token. They report parsed credentials
 * or an error through the callbacks.
 */
using System;
using System.Collections.Generic;
using Facebook.Unity;
using TaldaRio.Extensions;

namespace TaldaRio
{
    public static class FacebookAuthentication
    {
        public static bool IsFacebookReady()
        {
            return FacebookSDK.FacebookController.IsInitialized && FacebookSDK.FacebookController.IsLoggedIn;
        }

        /// <summary>
        /// Logout is skipped unless the SDK is both initialized and logged in.
        /// </summary>
        public static void DestroyToken()
        {
            if (IsFacebookReady())
                GameController.PersistentInstance.FBController.Logout();
        }

        public static void WithInitializedSDK(System.Action<bool> callback)
        {
            // Already initialized, the callback runs at once; otherwise it runs from the Init
            // callback, receiving false when the SDK still reports itself uninitialized.
            if (FacebookSDK.FacebookController.IsInitialized)
            {
                callback(true);
                return;
            }

            PSLog.L(CommonLogCategories.FacebookAuth).Invoke(PSLog.Format(CommonLogCategories.FacebookAuth, "Initializing facebook"));

            GameController.PersistentInstance.FBController.Init(
                () =>
                {
                    if (FacebookSDK.FacebookController.IsInitialized)
                    {
                        callback(true);
                    }
                    else
                    {
                        PSLog.E(CommonLogCategories.FacebookAuth).Invoke(PSLog.Format(CommonLogCategories.FacebookAuth, "Error initializing the facebook SDK"));
                        callback(false);
                    }
                },
                GameController.PersistentInstance.FacebookAppId,
                null);
        }

        static void ValidateTokenResult(AccessToken newToken, IResult fbresult, System.Action<AccessToken> onSuccess, System.Action<TalsavikCredentials.Error> onError)
        {

            PSLog.L(CommonLogCategories.FacebookAuth).Invoke(PSLog.Format(CommonLogCategories.FacebookAuth, "Validating facebook token result."));
            if (newToken != null)
            {
                PSLog.L(CommonLogCategories.FacebookAuth).Invoke(PSLog.Format(CommonLogCategories.FacebookAuth, "Token expiration time: {0}", newToken.ExpirationTime));
                //expired token sometimes returns success =(, so check expiration date here
                if (newToken.ExpirationTime > System.DateTime.UtcNow + TimeDateExt.Minutes(5))
                    onSuccess(newToken);
                 else if (!(fbresult is IAccessTokenRefreshResult))
                    TryRefreshToken(onSuccess, onError);
                else
                    onError(TalsavikCredentials.Error.PlatformError(fbresult.Error));
            }
            else if (fbresult.Cancelled)
            {
                // A cancelled dialog is reported as Cancelled, which NotifyCredentialsFailed
                // ignores; any other missing token is a PlatformError.
                onError(TalsavikCredentials.Error.Cancelled("Login cancelled"));
            }
            else
            {
                onError(TalsavikCredentials.Error.PlatformError(fbresult.Error));
            }
        }

        static void TryRefreshToken(System.Action<AccessToken> onSuccess, System.Action<TalsavikCredentials.Error> onError)
        {
            PSLog.L(CommonLogCategories.FacebookAuth).Invoke(PSLog.Format(CommonLogCategories.FacebookAuth, "Refreshing the facebook token"));
            // The refresh result goes back through validation, so onSuccess only receives a token
            // with more than five minutes left.
            FacebookSDK.FBWrapper.RefreshCurrentAccessToken(fbresult =>
                ValidateTokenResult(fbresult.AccessToken, fbresult, onSuccess, onError));
        }

        public static void WithLoggedInAccount(System.Action<AccessToken> onSuccess,
                                               System.Action<TalsavikCredentials.Error> onError)
        {
            WithInitializedSDK(ok =>
            {
                if(!ok)
                {
                    onError(TalsavikCredentials.Error.PlatformError("Error initializing the facebook SDK"));
                    return;
                }

                // An existing session skips the login dialog. Its token is checked and app info
                // requested, and onSuccess receives AccessToken.CurrentAccessToken even when
                // either step fails, which is only logged.
                if(FacebookSDK.FacebookController.IsLoggedIn)
                {
                    WithValidAccessToken(tokenOk =>
                    {
                        if (tokenOk)
                        {
                            GameController.PersistentInstance.FBController.RequestFacebookAppInfo(infoOk =>
                            {
                                if (!infoOk)
                                    PSLog.E(CommonLogCategories.Facebook).Invoke(PSLog.Format(CommonLogCategories.Facebook, "Couldn't get app info. Some functionality won't be working as expected."));
                                onSuccess(AccessToken.CurrentAccessToken);
                            });
                        }
                        else
                        {
                            PSLog.E(CommonLogCategories.Facebook).Invoke(PSLog.Format(CommonLogCategories.Facebook, "Couldn't get a valid access token."));
                            PSLog.E(CommonLogCategories.Facebook).Invoke(PSLog.Format(CommonLogCategories.Facebook, "Couldn't get app info. Some functionality won't be working as expected."));
                            onSuccess(AccessToken.CurrentAccessToken);
                        }
                    });
                }
                else
                {
                    PSLog.L(CommonLogCategories.FacebookAuth).Invoke(PSLog.Format(CommonLogCategories.FacebookAuth, "Logging into facebook"));
                    // A new login asks for the permissions set in project settings and goes
                    // through the same validation as a refreshed token.
                    GameController.PersistentInstance.FBController.Login(BaseSettings<ProjectSettings>.GetInstance().FacebookSettings.LoginPermissions, true, fbresult =>
                        ValidateTokenResult(fbresult.AccessToken, fbresult, onSuccess, onError));
                }
            });
        }

        static void WithValidAccessToken(Action<bool> Callback)
        {
            // Only an empty token string forces a refresh; the refreshed token is discarded and
            // only the outcome reaches the callback.
            if (string.IsNullOrEmpty(FacebookSDK.FacebookController.AccessToken))
            {
                TryRefreshToken(token => Callback(true), error => Callback(false));
                return;
            }
            Callback(true);
        }

        public static void RequestCredentials(AccessToken token, System.Action<TalsavikCredentials> onSuccess,
                                              System.Action<TalsavikCredentials.Error> onError)
        {
            RequestCredentials(token, null, onSuccess, onError);
        }

        public static void MatchFacebookAccount(AccessToken token, string talsavikToken,
                                                System.Action<TalsavikCredentials> onSuccess,
                                                System.Action<TalsavikCredentials.Error> onError)
        {
            RequestCredentials(token, talsavikToken, onSuccess, onError);
        }

        // An HTTP error refreshes the token and asks once more; a second one goes to onError
        static void RequestCredentials(AccessToken token, string talsavikToken,
                                       System.Action<TalsavikCredentials> onSuccess,
                                       System.Action<TalsavikCredentials.Error> onError, bool refreshed = false)
        {
            string host = GameController.PersistentInstance.GameHost;
            var expDate = token.ExpirationTime;
            PSLog.L(CommonLogCategories.FacebookAuth).Invoke(PSLog.Format(CommonLogCategories.FacebookAuth, "Token expiration date: {0}", expDate));
            // A year-9999 expiry is sent as long.MaxValue, since AddYears(1) on it would pass
            // DateTime.MaxValue and throw; any other expiry is moved one year later and sent as
            // Unix seconds.
            long expTime = expDate.Year != 9999 ? TimeUtils.UnixTimestampSecondsFromDateTime(expDate.AddYears(1)) : long.MaxValue;
            string url = string.Format("{0}/facebook/game/token/{1}/{2}/?appId={3}",
                host, token.TokenString, expTime, FacebookSDK.FacebookController.AppId);

            url = BaseAuthentication.ExtraParams.AddToUrl(url);
            if(!string.IsNullOrEmpty(talsavikToken))
            {
                url = url.BuildURL(new Dictionary<string, string>
                {
                    { "talsavikToken", talsavikToken }
                });
            }

            // The URL contains the token string, so it is logged through LogSecret.
            BaseAuthentication.LogSecret(CommonLogCategories.FacebookAuth, "Credentials", url);

            HTTPClient.GetInstance().Get(url, response =>
            {
                if(response.HasError && !refreshed)
                {
                    // The retry uses the refreshed token and passes refreshed as true; if the
                    // refresh itself fails, its error goes straight to onError without another
                    // request.
                    TryRefreshToken(newToken => RequestCredentials(newToken, talsavikToken, onSuccess, onError, true),
                                    credentialsError => onError(credentialsError));
                }
                else if(response.HasError)
                {
                    onError(TalsavikCredentials.Error.HTTPError(response.Error));
                }
                else
                {
                    // A successful response can still fail to parse; Match sends that error to
                    // onError.
                    TalsavikCredentials.Parse(response.Data).Match(
                        error => onError(error),
                        credentials => onSuccess(credentials));
                }
            });
        }
    }
}
