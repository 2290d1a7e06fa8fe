using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using TaldaRio.Extensions;

namespace TaldaRio
{
    /// <summary>
    /// Login with a TalsaVik account (user name and password saved on the device); the game host answers credentials
    /// </summary>
    public static class TalsavikAuthentication
    {
        /// <summary>
        /// PlayerPrefs keys. SaveToken overwrites TOKEN_KEY after every successful status check or
        /// login.
        /// </summary>
        public const string TOKEN_KEY = "talsavik.token";
        public const string USERNAME_KEY = "talsavik.username";
        public const string PASSWORD_KEY = "talsavik.password";

        /// <summary>Credentials for the saved token, if the game host still knows it</summary>
        public static void Status(Action<TalsavikCredentials> onSuccess, Action<TalsavikCredentials.Error> onError)
        {
            // A missing token reaches TalsavikTokenStatus as null. On success, the token the host
            // returns replaces the saved one before onSuccess runs.
            BaseAuthentication.TalsavikTokenStatus(PlayerPrefs.GetString(TOKEN_KEY, null), TalsavikCredentials.SaveToken(TOKEN_KEY, onSuccess), onError);
        }

        /// <summary>Logs in with the saved user name and password; false when there are none</summary>
        public static bool Login(Action<TalsavikCredentials> onSuccess, Action<TalsavikCredentials.Error> onError)
        {
            string username = PlayerPrefs.GetString(USERNAME_KEY, null);
            string password = PlayerPrefs.GetString(PASSWORD_KEY, null);
            // Returning false calls neither callback, so the caller must handle a missing or empty
            // user name or password itself.
            if (string.IsNullOrEmpty(username) || string.IsNullOrEmpty(password))
                return false;

            string host = GameController.PersistentInstance.GameHost;
            string url = string.Format("{0}/api/platform/login/{1}/{2}", host, BaseAuthentication.ExtraParams.GameName, BaseAuthentication.ExtraParams.Environment);
            url = BaseAuthentication.ExtraParams.AddToUrl(url);
            // In the body, where no server, proxy or client log keeps them as it keeps a URL
            string body = new Hashtable { { "username", username }, { "password", password } }.ToJSONString();

            TalsavikCredentials.Request(url, TalsavikCredentials.SaveToken(TOKEN_KEY, onSuccess), onError, body);
            return true;
        }

        /// <summary>Ends the session on the game host and forgets it on the device</summary>
        public static void Logout(Action onSuccess, Action<TalsavikCredentials.Error> onError)
        {
            // The token is read before ClearToken deletes it. The token and password are forgotten
            // even if the host call fails; the user name stays.
            string token = PlayerPrefs.GetString(TOKEN_KEY, null);
            ClearToken();
            PlayerPrefs.DeleteKey(PASSWORD_KEY);
            // With no saved token there is no session to end on the host, so success is reported
            // without a request.
            if (string.IsNullOrEmpty(token))
            {
                onSuccess();
                return;
            }

            string host = GameController.PersistentInstance.GameHost;
            string url = string.Format("{0}/api/platform/logout/{1}/{2}", host, BaseAuthentication.ExtraParams.GameName, BaseAuthentication.ExtraParams.Environment);
            url = url.BuildURL(new Dictionary<string, string> { { "talsavikToken", token } });

            HTTPClient.GetInstance().Get(url, response =>
            {
                if (response.HasError)
                    onError(TalsavikCredentials.Error.HTTPError(response.Error));
                else
                    onSuccess();
            });
        }

        public static void ClearToken()
        {
            PlayerPrefs.DeleteKey(TOKEN_KEY);
            // Save writes the deletion to disk now, so it holds even if the app is killed before
            // PlayerPrefs would save on its own.
            PlayerPrefs.Save();
        }
    }
}
