/*
 * Queries the platform server for the status of a Talsavik token and assembles the query
 * parameters that authentication requests append to their URLs. TalsavikTokenStatus builds the URL
 * from the game host and passes it through ExtraParams.AddToUrl. It then adds the token if one is
 * given, logs the URL through LogSecret and sends a GET whose result is routed to onError or
 * onSuccess. ExtraParams reads its values from the running GameController, project settings,
 * locale and deep-link arguments each time they are accessed, so a URL built later picks up
 * current values.
 */
using System;
using System.Collections.Generic;
using UnityEngine.UI;
using TaldaRio.Extensions;

namespace TaldaRio
{
    public static class BaseAuthentication
    {
        public static void TalsavikTokenStatus(string talsavikToken, Action<TalsavikCredentials> onSuccess, Action<TalsavikCredentials.Error> onError)
        {
            string host = GameController.PersistentInstance.GameHost;
            string url = string.Format("{0}/api/platform/status/{1}/{2}", host, ExtraParams.GameName, ExtraParams.Environment);
            
            url = ExtraParams.AddToUrl(url);
            // A null or empty token leaves out the talsavikToken parameter, so the request carries
            // only the extra parameters.
            if(!string.IsNullOrEmpty(talsavikToken))
            {
                url = url.BuildURL(new Dictionary<string, string>
                {
                    { "talsavikToken", talsavikToken }
                });
            }

            LogSecret(CommonLogCategories.Auth, "Talsavik token status credentials", url);

            HTTPClient.GetInstance().Get(url, response => 
            {
                // A transport failure becomes an HTTPError; a successful response still goes
                // through Parse, whose error result also lands in onError.
                if(response.HasError)
                    onError(TalsavikCredentials.Error.HTTPError(response.Error));
                else
                    TalsavikCredentials.Parse(response.Data).Match(onError, onSuccess);
            });
        }

        public static void LogSecret(System.Enum logCat, string str, object toAppend)
        {
            // The secret part is printed only while the AuthSecret category is enabled; otherwise
            // "<hidden>" takes its place, and the rest of the message is logged either way.
            PSLog.L(logCat).Invoke(PSLog.Format(logCat,
                                        "{0}, secret:{1}", () => new object[]{str,
                                                           PSLog.IsEnabled(CommonLogCategories.AuthSecret) ?
                                                           toAppend : "<hidden>"}));
        }

        public static class ExtraParams
        {
            public static string Device => GameController.PersistentInstance.Platform;
            public static string Environment => GameController.PersistentInstance.Platform;
            public static string GameName => ProjectSettings.GetGameName();
            public static string GameVersion => GameController.PersistentInstance.Client.GameVersion.ToString();
            public static string Locale => Locales.Instance.LocaleCode;
            /// <summary>
            /// Prefers the psAffiliate deep-link argument and falls back to
            /// PreinstallTracking.Affiliate when that lookup yields null.
            /// </summary>
            public static string Affiliate => FacebookSDK.FacebookController.DeepLinkArgs.NullChain(d => d.GetOrDefault("psAffiliate", null)) ?? PreinstallTracking.Affiliate;
            public static string Promo => FacebookSDK.FacebookController.DeepLinkArgs.NullChain(d => d.GetOrDefault("psPromo", null));
            public static string Brand => FacebookSDK.FacebookController.DeepLinkArgs.NullChain(d => d.GetOrDefault("brand", null));


            public static Dictionary<string, string> Dict
            {
                get
                {
                    // A new dictionary is built on every access, so the five core keys are always
                    // present and reflect current state.
                    var dict = new Dictionary<string, string>
                    {
                        { "device", Device },
                        { "environment", Environment },
                        { "gameName", GameName },
                        { "gameVersion", GameVersion },
                        { "locale", Locale },
                    };
                    Affiliate.Map(a => dict.Add("psAffiliate", a));
                    Promo.Map(p => dict.Add("psPromo", p));
                    Brand.Map(b => dict.Add("brand", b));
                    
                    return dict;
                }
            }

            public static string AddToUrl(string url)
            {
                return url.BuildURL(Dict);
            }

        }
    }
}
