/*
 * Signs a player in with Google and trades the id token for game credentials. WithLoggedInAccount
 * tries Status's silent sign-in first and shows the interactive one only when that fails. Both
 * sign-ins finish through WhenDone, so their callbacks run from a coroutine on GameController.
 * Each success stores the credentials in current, which IsConnected reads and Disconnect clears.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Threading.Tasks;
using Google;
using TaldaRio.Extensions;

namespace TaldaRio
{
    /// <summary>
    /// Login with a Google account; the game host answers credentials for its id token
    /// </summary>
    public static class GPlusAuthentication
    {
        public class GPlusCredentials
        {
            public readonly string IdToken;

            public GPlusCredentials(string idToken)
            {
                IdToken = idToken;
            }
        }

        /// <summary>
        /// Last credentials from a successful sign-in in this run; null until then and after
        /// Disconnect.
        /// </summary>
        static GPlusCredentials current;

        public static void WithLoggedInAccount(Action<GPlusCredentials> onSuccess, Action<TalsavikCredentials.Error> onError)
        {
            Status(onSuccess, () => WhenDone(GoogleSignIn.DefaultInstance.SignIn(), user =>
            {
                // A failed or cancelled sign-in task also arrives as null, so every failure here
                // is reported as a cancellation.
                if (user == null)
                    onError(TalsavikCredentials.Error.Cancelled("Login cancelled"));
                else
                    onSuccess(current = new GPlusCredentials(user.IdToken));
            }));
        }

        public static void Status(Action<GPlusCredentials> onSuccess, Action onError)
        {
            WhenDone(GoogleSignIn.DefaultInstance.SignInSilently(), user =>
            {
                if (user == null)
                    onError();
                else
                    onSuccess(current = new GPlusCredentials(user.IdToken));
            });
        }

        public static void RequestCredentials(GPlusCredentials gpc, Action<TalsavikCredentials> onSuccess, Action<TalsavikCredentials.Error> onError)
        {
            MatchGPlusAccount(gpc, null, onSuccess, onError);
        }

        /// <summary>
        /// talsavikToken, when not empty, goes into the query under that name; RequestCredentials
        /// passes null, so only the id token is sent.
        /// </summary>
        public static void MatchGPlusAccount(GPlusCredentials gpc, string talsavikToken, Action<TalsavikCredentials> onSuccess, Action<TalsavikCredentials.Error> onError)
        {
            string host = GameController.PersistentInstance.GameHost;
            string url = string.Format("{0}/gplus/game/token/{1}", host, gpc.IdToken);
            url = BaseAuthentication.ExtraParams.AddToUrl(url);
            if (!string.IsNullOrEmpty(talsavikToken))
                url = url.BuildURL(new Dictionary<string, string> { { "talsavikToken", talsavikToken } });

            TalsavikCredentials.Request(url, onSuccess, onError);
        }

        /// <summary>
        /// Reflects only sign-ins made through this class; it does not ask Google.
        /// </summary>
        public static bool IsConnected()
        {
            return current != null;
        }

        public static void Disconnect()
        {
            GoogleSignIn.DefaultInstance.Disconnect();
            current = null;
        }

        // The sign-in task ends off the main loop: hand its user (null when it failed) over on the main loop
        static void WhenDone(Task<GoogleSignInUser> task, Action<GoogleSignInUser> callback)
        {
            GameController.PersistentInstance.StartCoroutine(WaitTask(task, callback));
        }

        static IEnumerator WaitTask(Task<GoogleSignInUser> task, Action<GoogleSignInUser> callback)
        {
            // Polls once per frame until the task ends, whatever its outcome.
            while (!task.IsCompleted)
                yield return null;
            // Faulted and canceled tasks give null instead of throwing on Result.
            callback(task.Status == TaskStatus.RanToCompletion ? task.Result : null);
        }
    }
}
