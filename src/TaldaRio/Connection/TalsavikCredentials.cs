/*
 * Turns a game host's JSON answer into either a session token or a typed error, and wraps the HTTP
 * call that fetches it. Request sends a GET, or a JSON POST when a body is given; transport
 * failures become HTTPError, and any other reply goes through Parse, whose Either result is
 * matched onto onError or onSuccess. SaveToken wraps a success callback so the token is stored
 * before the caller hears of it.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json.Linq;
using UnityEngine;

namespace TaldaRio
{
    /// <summary>
    /// The player's TalsaVik session, as the game host hands it for a platform login
    /// ({"talsavikToken": "..."} or {"errorCode": n, "errorMessage": "..."})
    /// </summary>
    public class TalsavikCredentials
    {
        /// <summary>
        /// Parse maps the server's integer errorCode by position, e.g. 5 is InvalidUserPassword,
        /// and GetLocaleKey uses the same numbers, so reordering members changes both.
        /// </summary>
        public enum ErrorCode
        {
            ExpiredToken,
            InvalidToken,
            Maintenance,
            UserCreationError,
            ExternalApiError,
            InvalidUserPassword,
            InvalidSession,
            RepeatedEmail,
            InvalidRegistrationData,
            AlreadyLogged,
            HTTPError,
            PlatformError,
            Cancelled,
            ParseError,
            Unknown
        }

        public struct Error
        {
            public ErrorCode ErrorCode { get; private set; }
            public string ErrorMessage { get; private set; }

            /// <summary>
            /// A null message becomes empty, so ErrorMessage and DebugText never carry null.
            /// </summary>
            public Error(ErrorCode code, string message) : this()
            {
                ErrorCode = code;
                ErrorMessage = message ?? string.Empty;
            }

            /// <summary>
            /// InvalidSession (6) gives "PSLoginError.error6".
            /// </summary>
            public string GetLocaleKey()
            {
                return "PSLoginError.error" + (int)ErrorCode;
            }

            public string DebugText()
            {
                return string.Format("{0}: {1}", ErrorCode, ErrorMessage);
            }

            public static Error HTTPError(string message)
            {
                return new Error(ErrorCode.HTTPError, message);
            }

            public static Error PlatformError(string message)
            {
                return new Error(ErrorCode.PlatformError, message);
            }

            public static Error Cancelled(string message)
            {
                return new Error(ErrorCode.Cancelled, message);
            }
        }

        public string TalsavikToken { get; private set; }

        public TalsavikCredentials(string talsavikToken)
        {
            TalsavikToken = talsavikToken;
        }

        public static Either<Error, TalsavikCredentials> Parse(string data)
        {
            JObject json;
            // Any text that isn't a JSON object ends up as ParseError, with the raw text as its
            // message.
            try
            {
                json = JObject.Parse(data);
            }
            catch (Exception)
            {
                return Either<Error, TalsavikCredentials>.Left(new Error(ErrorCode.ParseError, data));
            }

            // An errorCode wins even when a token is also present.
            JToken code = json["errorCode"];
            if (code != null)
            {
                int value;
                // A code that isn't an integer, or is out of range (e.g. 99), becomes Unknown; a
                // missing errorMessage ends up empty through the constructor.
                ErrorCode errorCode = int.TryParse(code.ToString(), out value) && Enum.IsDefined(typeof(ErrorCode), value) ? (ErrorCode)value : ErrorCode.Unknown;
                return Either<Error, TalsavikCredentials>.Left(new Error(errorCode, (string)json["errorMessage"]));
            }

            string token = (string)json["talsavikToken"];
            // A reply with neither an errorCode nor a non-empty token counts as a ParseError.
            if (string.IsNullOrEmpty(token))
                return Either<Error, TalsavikCredentials>.Left(new Error(ErrorCode.ParseError, data));
            return Either<Error, TalsavikCredentials>.Right(new TalsavikCredentials(token));
        }

        /// <summary>Asks the game host at the url for credentials; with a body (JSON), in a POST</summary>
        public static void Request(string url, Action<TalsavikCredentials> onSuccess, Action<Error> onError, string body = null)
        {
            Action<HTTPClient.ResponseData> answer = response =>
            {
                // HTTP failures are reported here and never reach Parse.
                if (response.HasError)
                    onError(Error.HTTPError(response.Error));
                else
                    Parse(response.Data).Match(onError, onSuccess);
            };
            if (body == null)
                HTTPClient.GetInstance().Get(url, answer);
            else
                HTTPClient.GetInstance().Post(url, answer, body, new Dictionary<string, string> { { "Content-Type", "application/json" } }, null, 30f);
        }

        /// <summary>onSuccess, once the token of the credentials is saved on the device under the key</summary>
        public static Action<TalsavikCredentials> SaveToken(string key, Action<TalsavikCredentials> onSuccess)
        {
            return credentials =>
            {
                // The token is saved before onSuccess runs, so code in that callback already finds
                // it in PlayerPrefs.
                PlayerPrefs.SetString(key, credentials.TalsavikToken);
                PlayerPrefs.Save();
                onSuccess(credentials);
            };
        }
    }
}
