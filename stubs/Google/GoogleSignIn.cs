// Stand-in for the Google Sign-In Unity plugin (Google.GoogleSignIn).
// It reaches no network: a sign-in gives the user set up in GoogleSignInStandIn; with none it is cancelled,
// and a silent sign-in only succeeds after an earlier sign-in that was not disconnected.
using System.Threading.Tasks;

namespace Google
{
    public class GoogleSignInUser
    {
        public string IdToken;
    }

    public class GoogleSignIn
    {
        public static GoogleSignIn DefaultInstance { get; private set; }

        static GoogleSignIn()
        {
            DefaultInstance = new GoogleSignIn();
        }

        GoogleSignInUser signedIn;

        public Task<GoogleSignInUser> SignIn()
        {
            signedIn = GoogleSignInStandIn.User;
            return Answer(signedIn);
        }

        /// <summary>
        /// Unlike the plugin, an account kept from an earlier run is never reused here.
        /// </summary>
        public Task<GoogleSignInUser> SignInSilently()
        {
            return Answer(signedIn);
        }

        public void Disconnect()
        {
            signedIn = null;
        }

        static Task<GoogleSignInUser> Answer(GoogleSignInUser user)
        {
            TaskCompletionSource<GoogleSignInUser> source = new TaskCompletionSource<GoogleSignInUser>();
            if (user == null)
                source.SetCanceled();
            else
                source.SetResult(user);
            return source.Task;
        }
    }

    /// <summary>What the stand-in answers: set up by a test or a run, never by game code.</summary>
    public static class GoogleSignInStandIn
    {
        /// <summary>The account a sign-in grants; null means the user cancels.</summary>
        public static GoogleSignInUser User;
    }
}
