// Stand-in for Facebook AccountKit's native login (email or phone verified by a code the user receives).
// It reaches no network: an email or phone set up in AccountKitStandIn is verified with its code;
// any other address is a login the user cancels.
using System;
using System.Collections.Generic;

namespace FacebookAccountKit
{
    public class AccountKitLoginResult
    {
        public string AuthorizationCode;
        public string Error;
        public bool Cancelled;
    }

    public static class AccountKitSDK
    {
        public static void Login(bool phone, string emailOrPhone, Action<AccountKitLoginResult> callback)
        {
            string code;
            // Calls back at once; the native login waits for the user.
            if (AccountKitStandIn.Codes.TryGetValue(emailOrPhone, out code))
                callback(new AccountKitLoginResult { AuthorizationCode = code });
            else
                callback(new AccountKitLoginResult { Cancelled = true });
        }
    }

    /// <summary>What the stand-in answers: set up by a test or a run, never by game code.</summary>
    public static class AccountKitStandIn
    {
        /// <summary>Authorization code granted for each email or phone ("34-600000000").</summary>
        public static readonly Dictionary<string, string> Codes = new Dictionary<string, string>();
    }
}
