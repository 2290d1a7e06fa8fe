/*
 * Logs a player in through AccountKit and turns the granted code into game credentials. Login
 * checks the input, then maps the SDK's cancelled, failed or successful result to exactly one
 * callback. The caller then passes the AuthCode to RequestCredentials, which asks the game host
 * and keeps the answer's token under TOKEN_KEY. Status checks that saved token, and ClearToken
 * removes it.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using FacebookAccountKit;
using TaldaRio.AccountKit;
using TaldaRio.Extensions;

namespace TaldaRio
{
    /// <summary>
    /// Login with an email or phone verified by AccountKit; the game host answers credentials for its code
    /// </summary>
    public static class AccountKitAuthentication
    {
        /// <summary>
        /// Key that Status reads, that SaveToken is given in RequestCredentials, and that
        /// ClearToken deletes.
        /// </summary>
        public const string TOKEN_KEY = "accountkit.token";

        public static void Status(Action<TalsavikCredentials> onSuccess, Action<TalsavikCredentials.Error> onError)
        {
            // With no token saved, the token passed on is null.
            BaseAuthentication.TalsavikTokenStatus(PlayerPrefs.GetString(TOKEN_KEY, null), onSuccess, onError);
        }

        public static void Login(LoginType type, string emailOrPhone, Action<AuthCode?> onSuccess, Action<TalsavikCredentials.Error> onError)
        {
            // A null or empty address fails at once, without calling the SDK.
            if (string.IsNullOrEmpty(emailOrPhone))
            {
                onError(TalsavikCredentials.Error.PlatformError("No email or phone to log in with"));
                return;
            }

            AccountKitSDK.Login(type == LoginType.PhoneNumber, emailOrPhone, result =>
            {
                // Cancellation is checked before the error text, so a cancelled login reports
                // Cancelled even when an error is also set.
                if (result.Cancelled)
                    onError(TalsavikCredentials.Error.Cancelled("Login cancelled"));
                else if (!string.IsNullOrEmpty(result.Error))
                    onError(TalsavikCredentials.Error.PlatformError(result.Error));
                else
                    onSuccess(new AuthCode(result.AuthorizationCode));
            });
        }

        public static void RequestCredentials(AuthCode? authCode, string name, string gender, Action<TalsavikCredentials> onSuccess, Action<TalsavikCredentials.Error> onError)
        {
            string host = GameController.PersistentInstance.GameHost;
            // The code goes into the path, for example the host followed by
            // /accountkit/game/token/ and the code; name and gender are added to the query by Map
            // below.
            string url = string.Format("{0}/accountkit/game/token/{1}", host, authCode.Value.Code);
            url = BaseAuthentication.ExtraParams.AddToUrl(url);
            Dictionary<string, string> user = new Dictionary<string, string>();
            name.Map(n => user.Add("name", n));
            gender.Map(g => user.Add("gender", g));
            url = url.BuildURL(user);

            TalsavikCredentials.Request(url, TalsavikCredentials.SaveToken(TOKEN_KEY, onSuccess), onError);
        }

        public static void ClearToken()
        {
            PlayerPrefs.DeleteKey(TOKEN_KEY);
            PlayerPrefs.Save();
        }
    }
}
