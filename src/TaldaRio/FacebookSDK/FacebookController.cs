/*
 * Connects the game to the Facebook SDK through FBWrapper. It covers initialization, login with
 * read or publish permissions, Graph API calls, deep links, friend invitations and feed, score and
 * story posts. Init must run first: its completion callback marks the controller initialized,
 * activates the app and parses any deep link, and OnApplicationPause parses again on resume. Every
 * login is followed by a request for the app namespace, which the feed and story helpers need; on
 * success the login result is queued for the game server. Permission-gated actions go through
 * CheckScopeAndRun, which checks granted scopes, may prompt the player, logs in again for missing
 * scopes and rechecks.
 */
using Facebook.Unity;
using TaldaRio.Extensions;
using TaldaRio.Helpers.CrossPlatform;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using XUPorterJSON;

namespace TaldaRio.FacebookSDK
{
    /// <summary>
    /// Being a MonoBehaviour lets Unity call OnApplicationPause on this component. The static
    /// posting helpers reach the live instance through GameController.FBController.
    /// </summary>
    public class FacebookController : MonoBehaviour
    {
        public delegate void PlayerLoggedInFacebookEventHandler();

        public delegate void OnDeepLinkChangedDelegate(Uri old, Uri newLink);

        /// <summary>
        /// The permission property names below are format patterns filled with PERM_KEY_READ or
        /// PERM_KEY_PUBLISH by GetPermissionsKey.
        /// </summary>
        public const string GAME_CONF_FB_PROP = "game.conf.fb";

        public const string GAME_CONF_FB_PERM_SCOPE_PROP = "game.conf.fb.permissions.{0}.scope";

        public const string GAME_CONF_FB_PERM_ENABLE_PROP = "game.conf.fb.permissions.{0}.enable";

        public const string PERM_KEY_READ = "read";

        public const string PERM_KEY_PUBLISH = "publish";

        /// <summary>
        /// Set only inside the FBWrapper.Init completion callback. Being static, it is shared by
        /// every instance, so IsInitialized turns true only after that callback has run at least
        /// once in the process.
        /// </summary>
        private static bool initCalled;

        /// <summary>
        /// True from the moment SendInvitation starts a request. It stays true until the failure
        /// path clears it, or until the success popup is destroyed.
        /// </summary>
        public bool isSendingInvitation;

        private string graphAPIVersion;

        /// <summary>
        /// Raised by OnLoggedIn, either right after init when a session already exists or after a
        /// successful login started from OnInitComplete.
        /// </summary>
        public event FacebookController.PlayerLoggedInFacebookEventHandler PlayerHasLoggedInFacebook;

        /// <summary>
        /// Static, so listeners stay subscribed regardless of instance. It receives the previous
        /// and the newly parsed link; the previous one is null the first time a link is found.
        /// </summary>
        public static event OnDeepLinkChangedDelegate OnDeepLinkChanged;

        /// <summary>
        /// Assigned only when RequestFacebookAppInfo reads a string "namespace" from the app node.
        /// PostFeed, PostFeedWithPermission and PostOpenGraphStory do nothing while it is empty.
        /// </summary>
        public static string Namespace { get; private set; }

        /// <summary>
        /// Set at the start of Init from ProjectSettings. ShareStandard calls Equals on it, so it
        /// must not be null when that runs.
        /// </summary>
        public static string GameName { get; private set; }

        public static bool IsInitialized
        {
            get
            {
                // Both conditions are needed: the wrapper may report itself initialized before
                // this controller's init callback has run and set initCalled.
                return FBWrapper.IsInitialized && FacebookController.initCalled;
            }
        }

        public static bool IsLoggedIn
        {
            get
            {
                return FBWrapper.IsLoggedIn;
            }
        }

        public static string AppId
        {
            get
            {
                return ProjectSettings.GetFacebookAppId();
            }
        }

        public static string UserId
        {
            get
            {
                return FBWrapper.UserId;
            }
        }

        public static string AccessToken
        {
            get
            {
                return FBWrapper.TokenString;
            }
        }

        /// <summary>
        /// Replaced on every ParseDeepLink run and compared with its previous value to decide
        /// whether OnDeepLinkChanged fires.
        /// </summary>
        public static Uri DeepLink { get; private set; }

        /// <summary>
        /// Query arguments of DeepLink, rebuilt together with it. ClearDeepLinkData resets only
        /// this dictionary and leaves DeepLink itself untouched.
        /// </summary>
        public static Dictionary<string, string> DeepLinkArgs { get; private set; }

        public static string GetPermissionsKey(bool read)
        {
            // Maps true to "read" and false to "publish". For example, GetPermissionsScope(false)
            // looks up the property "game.conf.fb.permissions.publish.scope".
            return (!read) ? FacebookController.PERM_KEY_PUBLISH : FacebookController.PERM_KEY_READ;
        }

        public static string GetPermissionsScope(bool read)
        {
            // Falls back to an empty string when the global property is not configured.
            return GameController.GetGlobalString(string.Format(FacebookController.GAME_CONF_FB_PERM_SCOPE_PROP, FacebookController.GetPermissionsKey(read)), string.Empty, null, null);
        }

        public static bool ArePermissionsEnabled(bool read)
        {
            // Defaults to false when the enable property for that permission kind is absent.
            return GameController.GetGlobalFlag(string.Format(FacebookController.GAME_CONF_FB_PERM_ENABLE_PROP, FacebookController.GetPermissionsKey(read)), false, null, null);
        }

        /// <summary>
        /// The SDK is initialized only once. Later calls just re-activate the app and complete
        /// synchronously without parsing the deep link again. onComplete is called in both paths,
        /// even when the SDK init did not succeed.
        /// </summary>
        public void Init(Action onComplete, string appId, string authResponse = null)
        {
            if (FacebookController.IsInitialized)
            {
                FBWrapper.ActivateApp();
                onComplete();
                return;
            }
            // GameName and the Graph API version are set before FBWrapper.Init so both are ready
            // by the time the init callback fires.
            FacebookController.GameName = ProjectSettings.GetGameName();
            FBWrapper.GraphApiVersion = ProjectSettings.GetFacebookGraphAPIVersion();
            // The empty first delegate is the hide-unity callback, so the game does nothing when
            // the SDK asks to hide or show it. The second delegate runs once the SDK finishes
            // initializing.
            FBWrapper.Init(appId, null, FBSettingsWrapper.Cookie, FBSettingsWrapper.Logging, FBSettingsWrapper.Status, FBSettingsWrapper.Xfbml, FBSettingsWrapper.FrictionlessRequests, authResponse, Singleton<Locales, SingletonNoFeatures>.Instance.LocaleCultureCode, delegate (bool hide)
            {
            }, delegate ()
            {
                PersistentSingleton<Logger, ReuseGameObject>.Instance.RegisterCallback();
                // Set before the IsInitialized check so that check reflects the wrapper's own
                // state. App activation and deep link parsing happen only when the wrapper also
                // reports success.
                FacebookController.initCalled = true;
                if (FacebookController.IsInitialized)
                {
                    FBWrapper.ActivateApp();
                    this.ParseDeepLink();
                }
                onComplete();
            });
        }

        private void OnApplicationPause(bool pauseStatus)
        {
            // Unity passes false when the app returns to the foreground. Re-parsing then picks up
            // a deep link the app was reopened with, and OnDeepLinkChanged fires only if it
            // differs from the stored one.
            if (FacebookController.IsInitialized && !pauseStatus)
            {
                this.ParseDeepLink();
            }
        }

        public void RequestFacebookAppInfo(Action<bool> Callback)
        {
            // Replacing a null callback with a no-op lets every exit path below call Callback
            // without a null check.
            if (Callback == null)
            {
                Callback = delegate (bool _)
                {
                };
            }
            IDictionary<string, string> formData = new Dictionary<string, string>();
            // Without a token the Graph request cannot be made, so the method fails synchronously
            // and leaves Namespace unchanged.
            if (string.IsNullOrEmpty(FacebookController.AccessToken))
            {
                PSLog.E(CommonLogCategories.Facebook, true)(PSLog.Format(CommonLogCategories.Facebook, "RequestFacebookAppInfo failed because access token is empty", new object[0]));
                Callback(false);
                return;
            }
            // A GET on the app id node returns the app's fields. The empty formData sends no extra
            // parameters.
            FBWrapper.API(FacebookController.AppId, HttpMethod.GET, delegate (IGraphResult result)
            {
                if (!string.IsNullOrEmpty(result.Error))
                {
                    PSLog.E(CommonLogCategories.Facebook, true)(PSLog.Format(CommonLogCategories.Facebook, "RequestFacebookAppInfo failed with HTTP Error {0}", new object[]
                    {
                    result.Error
                    }));
                    Callback(false);
                    return;
                }
                object obj;
                // Only a string value is accepted. A missing key or a non-string value both report
                // failure and keep any earlier Namespace.
                if (!result.ResultDictionary.TryGetValue("namespace", out obj) || !(obj is string))
                {
                    PSLog.E(CommonLogCategories.Facebook, true)(PSLog.Format(CommonLogCategories.Facebook, "RequestFacebookAppInfo missing namespace, RawResult:{0}", new object[]
                    {
                    result.RawResult
                    }));
                    Callback(false);
                    return;
                }
                FacebookController.Namespace = (obj as string);
                Callback(true);
            }, formData);
        }

        public static void ClearDeepLinkData()
        {
            // DeepLink is kept, so the next ParseDeepLink still compares against the old link and
            // fires OnDeepLinkChanged only if the link actually changes.
            FacebookController.DeepLinkArgs = null;
        }

        /// <summary>
        /// Fetches the app link from the SDK asynchronously and derives DeepLink and DeepLinkArgs
        /// from it. Any exception while parsing is caught and logged, so a malformed link cannot
        /// break the callback chain.
        /// </summary>
        private void ParseDeepLink()
        {
            FBWrapper.GetAppLink(delegate (IAppLinkResult fbResult)
            {
                PSLog.L(CommonLogCategories.FacebookDeepLink, true)(PSLog.Format(CommonLogCategories.FacebookDeepLink, "Deep link received. TargetUrl:{0} RawResult:{1}", new object[]
                {
                fbResult.TargetUrl,
                fbResult.RawResult
                }));
                try
                {
                    // The previous link is captured before the properties are overwritten, so it
                    // can be passed to OnDeepLinkChanged as the old value.
                    Uri deepLink = FacebookController.DeepLink;
                    if (string.IsNullOrEmpty(fbResult.TargetUrl))
                    {
                        // With no TargetUrl, the raw result is read as JSON, and its "url" field
                        // becomes the deep link. Each chained step gets the previous step's value.
                        FacebookController.DeepLink = MiscExt.FromJSONString(fbResult.RawResult).NullChain((Hashtable json) => json.GetOrDefault<string>("url", null)).NullChain((string url) => UriUtils.TryParseUri(url));
                        // The args are parsed from the DeepLink just assigned, so they always
                        // belong to that link.
                        FacebookController.DeepLinkArgs = FacebookController.DeepLink.NullChain((Uri link) => UriUtils.TryParseQueryArgs(FacebookController.DeepLink, true));
                    }
                    else
                    {
                        // With a TargetUrl, the real deep link is taken from that URL's
                        // "target_url" query argument. The outer URL's query is parsed first and
                        // that argument is then parsed as its own URI.
                        string targetUrl = fbResult.TargetUrl;
                        Uri targetLink = targetUrl.NullChain((string url) => UriUtils.TryParseUri(url));
                        Dictionary<string, string> targetLinkArgs = targetLink.NullChain((Uri link) => UriUtils.TryParseQueryArgs(link, true));
                        string deepLinkUrl = targetLinkArgs.NullChain((Dictionary<string, string> args) => args.GetOrDefault("target_url", null));
                        FacebookController.DeepLink = deepLinkUrl.NullChain((string url) => UriUtils.TryParseUri(url));
                        FacebookController.DeepLinkArgs = FacebookController.DeepLink.NullChain((Uri link) => UriUtils.TryParseQueryArgs(link, true));
                    }
                    PSLog.L(CommonLogCategories.FacebookDeepLink, true)(PSLog.Format(CommonLogCategories.FacebookDeepLink, "Parsed deep link: {0}", new object[]
                    {
                    FacebookController.DeepLink
                    }));
                    // Uri's equality operators compare by value. Re-parsing the same link on each
                    // resume therefore does not fire the event; only a different link, or a change
                    // to or from null, does.
                    if (deepLink != FacebookController.DeepLink)
                    {
                        PSLog.L(CommonLogCategories.FacebookDeepLink, true)(PSLog.Format(CommonLogCategories.FacebookDeepLink, "Deep link changed, emitting OnDeepLinkChanged", new object[0]));
                        if (FacebookController.OnDeepLinkChanged != null)
                        {
                            FacebookController.OnDeepLinkChanged(deepLink, FacebookController.DeepLink);
                        }
                    }
                }
                catch (Exception ex)
                {
                    PSLog.E(CommonLogCategories.FacebookDeepLink, true)(PSLog.Format(CommonLogCategories.FacebookDeepLink, "Deep fbResult:{0} Exception:{1}", new object[]
                    {
                    fbResult.Error,
                    ex.ToString()
                    }));
                }
            });
        }

        /// <summary>
        /// Both login paths end in onLoginComplete. It always requests the app namespace first and
        /// calls the caller's callback only after that request finishes, whether the login or the
        /// namespace request succeeded or not.
        /// </summary>
        public void Login(string scope, bool read, FacebookDelegate<ILoginResult> callback = null)
        {

            Action<ILoginResult> onLoginComplete = delegate (ILoginResult result)
            {
                this.RequestFacebookAppInfo(delegate (bool ok)
                {
                    if (ok)
                    {
                        // The login result is queued for the game server only when the namespace
                        // was fetched. It sends both the error text and the raw SDK response, so
                        // the server sees failed logins too.
                        PersistentSingleton<GameClient, ShowInHierarchyNoSpawn>.Instance.AddServerCommand(new ServerCommand("OnFacebookLoginComplete", SmartFoxHelpers.CreateBaseEvent("Event", new Hashtable
                    {
                        {
                            "error",
                            result.Error
                        },
                        {
                            "text",
                            result.RawResult
                        }
                    })));
                    }
                    else
                    {
                        PSLog.E(CommonLogCategories.Facebook, true)(PSLog.Format(CommonLogCategories.Facebook, "Couldn't get app info, aborting login", new object[0]));
                    }
                    if (callback != null)
                    {
                        callback(result);
                    }
                });
            };
            // read selects the read-permission login and otherwise the publish-permission one. The
            // scope string is comma-split first.
            if (read)
            {
                FBWrapper.LogInWithReadPermissions(this.SplitScope(scope), delegate (ILoginResult result)
                {
                    onLoginComplete(result);
                });
            }
            else
            {
                FBWrapper.LogInWithPublishPermissions(this.SplitScope(scope), delegate (ILoginResult result)
                {
                    onLoginComplete(result);
                });
            }
        }

        public void Logout()
        {
            FBWrapper.LogOut();
        }

        /// <summary>
        /// Logs in with the configured read permissions unless a session already exists. In both
        /// cases PlayerHasLoggedInFacebook is raised once a session is present.
        /// </summary>
        private void OnInitComplete()
        {
            PSLog.L(CommonLogCategories.Facebook, true)(PSLog.Format(CommonLogCategories.Facebook, "Facebook init complete.", new object[0]));
            if (FacebookController.IsLoggedIn)
            {
                this.OnLoggedIn();
                return;
            }
            this.Login(BaseSettings<ProjectSettings>.GetInstance().FacebookSettings.LoginPermissions, true, new FacebookDelegate<ILoginResult>(this.LoginCallback));
        }

        private void LoginCallback(ILoginResult result)
        {
            // Success is judged by the SDK's logged-in state rather than by the result object, so
            // a failed or cancelled login just does nothing.
            if (FacebookController.IsLoggedIn)
            {
                this.OnLoggedIn();
            }
        }

        private void OnLoggedIn()
        {
            PSLog.L(CommonLogCategories.Facebook, true)(PSLog.Format(CommonLogCategories.Facebook, "Logged in. ID:{0}", new object[]
            {
            FacebookController.UserId
            }));
            if (this.PlayerHasLoggedInFacebook != null)
            {
                this.PlayerHasLoggedInFacebook();
            }
        }

        /// <summary>
        /// Errors are logged here but the result is still handed to callback, so callers must check
        /// result.Error themselves.
        /// </summary>
        public void API(string query, HttpMethod method, FacebookDelegate<IGraphResult> callback = null, Dictionary<string, string> formData = null)
        {
            FBWrapper.API(query, method, (result) =>
            {
                if (!string.IsNullOrEmpty(result.Error))
                {
                    PSLog.E(CommonLogCategories.Facebook, true)(PSLog.Format(CommonLogCategories.Facebook, "API request ({0}) '{1}' failed with error '{2}'", new object[]
                    {
                    method,
                    query,
                    result.Error
                    }));
                }
                if (callback != null)
                {
                    callback(result);
                }
            }, formData);
        }

        public void API_Me(string query, HttpMethod method, FacebookDelegate<IGraphResult> callback = null, Dictionary<string, string> formData = null)
        {
            // Prefixes the query with the current user's node; for example, "scores" becomes
            // "me/scores".
            this.API(string.Format("me/{0}", query), method, callback, formData);
        }

        public void API_User(string userId, string query, HttpMethod method, FacebookDelegate<IGraphResult> callback = null, Dictionary<string, string> formData = null)
        {
            // Builds "userId/query"; for example, user "42" and query "friends" give "42/friends".
            this.API(string.Format("{0}/{1}", userId, query), method, callback, formData);
        }

        /// <summary>
        /// Splits on commas and drops empty entries, but does not trim: "a,,b" gives ["a","b"],
        /// while "a, b" gives ["a"," b"]. A null scope throws.
        /// </summary>
        public List<string> SplitScope(string scope)
        {
            List<string> scopes = new List<string>();
            scopes.AddRange(scope.Split(new char[]
            {
            ','
            }, StringSplitOptions.RemoveEmptyEntries));
            return scopes;
        }

        /// <summary>
        /// Returns true as soon as one scope has no remembered-permission key in PlayerPrefs. An
        /// empty scope string therefore returns false and never prompts.
        /// </summary>
        public bool ShouldAskForPermission(string scope)
        {
            List<string> scopes = this.SplitScope(scope);
            bool result = false;
            foreach (string key in scopes)
            {
                if (!PlayerPrefs.HasKey(string.Format("facebook.reminder.permissions.{0}", key)))
                {
                    result = true;
                    break;
                }
            }
            return result;
        }

        public void RememberScopePermission(string scope)
        {
            List<string> scopes = this.SplitScope(scope);
            foreach (string str in scopes)
            {
                // Only the key's presence is checked by ShouldAskForPermission; the stored value 1
                // is never read.
                PlayerPrefs.SetInt(string.Format("facebook.reminder.permissions.{0}", str), 1);
            }
        }

        /// <summary>
        /// Keeps the configured login permissions first, in order, and appends requested scopes not
        /// already present. For example, configured "email,public_profile" and requested
        /// "public_profile,user_friends" give "email,public_profile,user_friends".
        /// </summary>
        public string MergeScope(string scope)
        {
            List<string> mergedScopes = this.SplitScope(BaseSettings<ProjectSettings>.GetInstance().FacebookSettings.LoginPermissions);
            List<string> requestedScopes = this.SplitScope(scope);
            foreach (string item in requestedScopes)
            {
                if (!mergedScopes.Contains(item))
                {
                    mergedScopes.Add(item);
                }
            }
            return string.Join(",", mergedScopes.ToArray());
        }

        /// <summary>
        /// Succeeds only if the SDK has a permission list and it contains every requested scope. An
        /// empty scope passes when the list exists, and a null list always fails. The split scopes
        /// are passed back with the flag.
        /// </summary>
        public void CheckScope(string scope, bool read, Action<bool, List<string>> result)
        {
            bool isSuccess = true;
            List<string> scopes = this.SplitScope(scope);
            if (FBWrapper.Permissions != null)
            {
                foreach (string value in scopes)
                {
                    if (!FBWrapper.Permissions.Contains(value))
                    {
                        isSuccess = false;
                        break;
                    }
                }
            }
            else
            {
                isSuccess = false;
            }
            result.SafeInvoke(isSuccess, scopes);
        }

        public void CheckAndRunPostPermission(Action action, string verifyMessage = null)
        {
            // The custom message is used when given, otherwise the localized post-permission
            // prompt. "facebook.postpermission" is the reminder key passed to the scene's check.
            PersistentSingleton<GameController, ShowInHierarchyNoSpawn>.GetInstance().CurrentScene.CheckReminderAndRun((!string.IsNullOrEmpty(verifyMessage)) ? verifyMessage : Singleton<Locales, SingletonNoFeatures>.GetInstance().Get("Facebook.AskForPostPermission", new object[0]), "facebook.postpermission", action, null, null);
        }

        /// <summary>
        /// Asks the player before running action unless every scope has been remembered. Accepting
        /// runs action and then stores the scopes if "remember" was ticked; declining calls onFail.
        /// </summary>
        private void CheckAndRunRemember(string scope, string verifyMessage, Action action, Action onFail)
        {
            if (this.ShouldAskForPermission(scope))
            {
                PersistentSingleton<GameController, ShowInHierarchyNoSpawn>.GetInstance().CurrentScene.ShowMessageRemember((!string.IsNullOrEmpty(verifyMessage)) ? verifyMessage : Singleton<Locales, SingletonNoFeatures>.GetInstance().Get("Facebook.PermissionError", new object[0]), null, delegate (bool accept, bool remember)
                {
                    if (accept)
                    {
                        action();
                        if (remember)
                        {
                            this.RememberScopePermission(scope);
                        }
                    }
                    else if (onFail != null)
                    {
                        onFail();
                    }
                }, null);
                return;
            }
            // All scopes were remembered earlier, so the action runs without a prompt.
            action();
        }

        /// <summary>
        /// When the scopes are already granted, action runs without any login. Otherwise the player
        /// logs in again for the missing scope, and the scopes are checked once more. Either a
        /// login error or a failed recheck shows the error popup (if showError) and calls onFail,
        /// so action runs only after a confirmed grant.
        /// </summary>
        public void CheckScopeAndRun(string scope, bool read, Action action, Action onFail = null, bool showError = true, bool verify = false, string verifyMessage = null)
        {
            this.CheckScope(scope, read, delegate (bool result, List<string> permissions)
            {
                if (result)
                {
                    action();
                    return;
                }
                Action loginAndRecheck = delegate ()
                {
                    // Login also fetches the app namespace before this callback runs, so the
                    // recheck happens only after both steps complete.
                    this.Login(scope, read, delegate (ILoginResult fbResult)
                    {
                        if (string.IsNullOrEmpty(fbResult.Error))
                        {
                            this.CheckScope(scope, read, delegate (bool recheckResult, List<string> recheckPermissions)
                            {
                                if (recheckResult)
                                {
                                    action();
                                    return;
                                }
                                if (showError)
                                {
                                    this.ShowScopeError(scope);
                                }
                                if (onFail != null)
                                {
                                    onFail();
                                }
                            });
                            return;
                        }
                        if (showError)
                        {
                            this.ShowScopeError(scope);
                        }
                        if (onFail != null)
                        {
                            onFail();
                        }
                    });
                };
                // With verify, the remember-prompt runs first and a declined prompt goes straight
                // to onFail without attempting login.
                if (verify)
                {
                    this.CheckAndRunRemember(scope, verifyMessage, loginAndRecheck, onFail);
                    return;
                }
                loginAndRecheck();
            });
        }

        /// <summary>
        /// Looks up one localized message per scope under "Facebook.PermissionError.&lt;scope&gt;".
        /// They are joined with ", " into the generic permission-error template.
        /// </summary>
        public void ShowScopeError(string scope)
        {
            List<string> scopes = this.SplitScope(scope);
            List<string> errorMessages = new List<string>();
            foreach (string key in scopes)
            {
                errorMessages.Add(Singleton<Locales, SingletonNoFeatures>.GetInstance().Get(string.Format("Facebook.PermissionError.{0}", key), new object[0]));
            }
            PersistentSingleton<GameController, ShowInHierarchyNoSpawn>.GetInstance().CurrentScene.ShowMessage(Singleton<Locales, SingletonNoFeatures>.GetInstance().Get("Facebook.PermissionError", new object[]
            {
            string.Join(", ", errorMessages.ToArray())
            }), null, null, null, true, null, false);
        }

        public void ListInvitableFriends(FacebookDelegate<IGraphResult> callback, Action onFail)
        {
            // Requires the read scope user_friends and suppresses both the error popup and the
            // verify prompt. onFail is the only signal the caller gets when the permission is
            // missing.
            this.CheckScopeAndRun("user_friends", true, delegate ()
            {
                // Requests one page of up to 1000 invitable friends with name, id and a
                // 100-pixel-wide picture.
                this.API_Me("invitable_friends?fields=name,id,picture.width(100)&limit=1000", HttpMethod.GET, callback, null);
            }, onFail, false, false, null);
        }

        public void SendInvitation(string message, string[] to, Action<bool> callback)
        {
            isSendingInvitation = true;
            // Sends an app request to the given recipients with no filters, data or title. The raw
            // result is inspected as JSON to decide the outcome.
            FBWrapper.AppRequest(message, to, null, null, null, string.Empty, string.Empty, delegate (IAppRequestResult fbresult)
            {
                Hashtable dictData = MiniJsonExtensions.hashtableFromJson(fbresult.RawResult);
                // Success means none of the four error or cancel markers is present in the
                // response. Any one of them counts as failure.
                bool success = !dictData.Contains("error_code") && !dictData.Contains("cancelled") && !dictData.Contains("error") && !dictData.Contains("error_message");
                if (success)
                {
                    Scene currentScene = PersistentSingleton<GameController, ShowInHierarchyNoSpawn>.Instance.CurrentScene;
                    // The success popup reports how many recipients were invited.
                    // isSendingInvitation stays true until the popup is destroyed, which blocks
                    // treating the send as finished while it is visible.
                    currentScene.OpenPopup<PopupError>(delegate (PopupError p)
                    {
                        p.SetText(Singleton<Locales, SingletonNoFeatures>.GetInstance().Get("PopupError.InviteFriendsSuccess", new object[]
                        {
                            to.Length
                        }));
                        p.SetFeedback(PopupError.FeedbackType.Ok);
                        p.OnPreDestroy = delegate (Popup _)
                        {
                            isSendingInvitation = false;
                        };
                    }, null, null);
                    // callback(true) is called right after opening the popup and does not wait for
                    // it to close.
                    callback(true);
                }
                else
                {
                    callback(false);
                    // On failure the flag is cleared immediately, since no popup is shown.
                    isSendingInvitation = false;
                }
            });
        }

        public static void PostFeed(string title, string description, FacebookDelegate<IShareResult> fDelegate = null)
        {
            // Does nothing unless logged in, the GameController and its FBController exist, and
            // the app namespace was fetched. No callback fires in that case.
            if (IsLoggedIn && PersistentSingleton<GameController, ShowInHierarchyNoSpawn>.Instance != null && PersistentSingleton<GameController, ShowInHierarchyNoSpawn>.Instance.FBController != null && !string.IsNullOrEmpty(FacebookController.Namespace))
            {
                FacebookController fbController = PersistentSingleton<GameController, ShowInHierarchyNoSpawn>.Instance.FBController;
                // Obtains publish_actions with the error popup enabled, then asks the
                // post-permission reminder before opening the share dialog.
                fbController.CheckScopeAndRun("publish_actions", false, delegate ()
                {
                    fbController.CheckAndRunPostPermission(delegate ()
                {
                    // The shared link is the app page for Namespace. The image is the game's logo,
                    // found under the static content server's "/images/logos/" folder and named
                    // after GameName.
                    string url = "https://apps.facebook.com/" + FacebookController.Namespace;
                    string staticContentUrl = GameController.GetGlobalString("static_content_server_url", string.Empty, null, null);
                    string link = staticContentUrl + "/images/logos/" + FacebookController.GameName + ".png";
                    FBWrapper.ShareLink(UriUtils.TryParseUri(url), title, description, UriUtils.TryParseUri(link), fDelegate);
                }, null);
                }, null, true, false, null);
            }
        }

        /// <summary>
        /// Unlike PostFeed, only the already-granted permission is checked. Without publish_actions
        /// the score is silently dropped, with no login prompt. The result is only logged.
        /// </summary>
        public static void PostScore(long score)
        {
            if (IsLoggedIn && PersistentSingleton<GameController, ShowInHierarchyNoSpawn>.Instance != null && PersistentSingleton<GameController, ShowInHierarchyNoSpawn>.Instance.FBController != null)
            {
                FacebookController fbController = PersistentSingleton<GameController, ShowInHierarchyNoSpawn>.Instance.FBController;
                fbController.CheckScope("publish_actions", false, delegate (bool success, List<string> permissions)
                {
                    if (success)
                    {
                        FacebookDelegate<IGraphResult> callback = delegate (IGraphResult r)
                        {
                            PSLog.D(CommonLogCategories.Facebook, true)(PSLog.Format(CommonLogCategories.Facebook, "Result[SCR] - RawResult:{0} Error:{1}", new object[]
                            {
                            r.RawResult,
                            r.Error
                            }));
                        };
                        Dictionary<string, string> formData = new Dictionary<string, string>();
                        // The score is sent as its decimal string form.
                        formData.Add("score", score.ToString());
                        fbController.API_Me("scores", HttpMethod.POST, callback, formData);
                    }
                });
            }
        }

        /// <summary>
        /// Checks publish_actions without prompting and posts the achievement to the current user's
        /// achievements edge. The response is only logged.
        /// </summary>
        public static void PostAchievement(string achievement)
        {
            if (IsLoggedIn && PersistentSingleton<GameController, ShowInHierarchyNoSpawn>.Instance != null && PersistentSingleton<GameController, ShowInHierarchyNoSpawn>.Instance.FBController != null)
            {
                FacebookController fbController = PersistentSingleton<GameController, ShowInHierarchyNoSpawn>.Instance.FBController;
                fbController.CheckScope("publish_actions", false, delegate (bool success, List<string> permissions)
                {
                    if (success)
                    {
                        FacebookDelegate<IGraphResult> callback = delegate (IGraphResult r)
                        {
                            PSLog.D(CommonLogCategories.Facebook, true)(PSLog.Format(CommonLogCategories.Facebook, "Result[ACH] - RawResult:{0} Error:{1}", new object[]
                            {
                            r.RawResult,
                            r.Error
                            }));
                        };
                        Dictionary<string, string> formData = new Dictionary<string, string>();
                        formData.Add("achievement", achievement);
                        fbController.API_Me("achievements", HttpMethod.POST, callback, formData);
                    }
                });
            }
        }

        /// <summary>
        /// Posts ogDict as form data to "me/&lt;action&gt;" when publish_actions is already granted
        /// and the namespace is known. Nothing is reported back to the caller.
        /// </summary>
        public static void PostOpenGraphStory(string action, Dictionary<string, string> ogDict, float graphApiVersion)
        {
            if (IsLoggedIn && PersistentSingleton<GameController, ShowInHierarchyNoSpawn>.Instance != null && PersistentSingleton<GameController, ShowInHierarchyNoSpawn>.Instance.FBController != null && !string.IsNullOrEmpty(FacebookController.Namespace))
            {
                FacebookController fbController = PersistentSingleton<GameController, ShowInHierarchyNoSpawn>.Instance.FBController;
                fbController.CheckScope("publish_actions", false, delegate (bool success, List<string> permissions)
                {
                    if (success)
                    {
                        fbController.API_Me(action, HttpMethod.POST, delegate (IGraphResult r)
                        {
                            PSLog.D(CommonLogCategories.Facebook, true)(PSLog.Format(CommonLogCategories.Facebook, "Result[OG] - RawResult:{0} Error:{1}", new object[]
                            {
                            r.RawResult,
                            r.Error
                            }));
                        }, ogDict);
                    }
                });
            }
        }

        public static void ShareStandard(FacebookDelegate<IShareResult> fDelegate = null)
        {
            // GameName must already be set by Init. One specific game name is replaced by another
            // before it is capitalized into the localized title and body.
            string gameName = StringUtils.Capitalize((!FacebookController.GameName.Equals("chupate")) ? FacebookController.GameName : "luno");
            string title = Singleton<Locales, SingletonNoFeatures>.Instance.Get("FacebookFeed.placeholder1-title", new object[]
            {
            gameName
            });
            string description = Singleton<Locales, SingletonNoFeatures>.Instance.Get("FacebookFeed.placeholder1-body", new object[]
            {
            gameName
            });
            FacebookController.PostFeed(title, description, delegate (IShareResult r)
            {
                // A caller-supplied delegate takes over entirely, and the lobby share action is
                // then not reported.
                if (fDelegate != null)
                {
                    fDelegate(r);
                }
                else if (!r.RawResult.Contains("\"cancelled\":true") && string.IsNullOrEmpty(r.Error))
                {
                    PersistentSingleton<GameClient, ShowInHierarchyNoSpawn>.Instance.RequestLobbyAction("social.share", 1, -1);
                }
            });
        }

        /// <summary>
        /// Unlike PostFeed, this posts directly to the feed edge through the Graph API with form
        /// fields, without the share dialog or the post-permission reminder.
        /// </summary>
        public static void PostFeedWithPermission(string title, string description, Action<bool> Callback = null)
        {
            // When these guards fail, or the permission is not obtained (onFail is null), Callback
            // is never invoked.
            if (IsLoggedIn && PersistentSingleton<GameController, ShowInHierarchyNoSpawn>.Instance != null && PersistentSingleton<GameController, ShowInHierarchyNoSpawn>.Instance.FBController != null && !string.IsNullOrEmpty(FacebookController.Namespace))
            {
                FacebookController fbController = PersistentSingleton<GameController, ShowInHierarchyNoSpawn>.Instance.FBController;
                fbController.CheckScopeAndRun("publish_actions", false, delegate ()
                {
                    string url = "https://apps.facebook.com/" + FacebookController.Namespace;
                    string staticContentUrl = GameController.GetGlobalString("static_content_server_url", string.Empty, null, null);
                    string pictureUrl = staticContentUrl + "/images/logos/" + FacebookController.GameName + ".png";
                    FacebookDelegate<IGraphResult> onResult = delegate (IGraphResult result)
                    {
                        // Callback receives true only when the Graph request returned no error.
                        if (string.IsNullOrEmpty(result.Error))
                        {
                            PSLog.D(CommonLogCategories.Facebook, true)(PSLog.Format(CommonLogCategories.Facebook, "Successfully posted feed. Result: {0}", new object[]
                            {
                            result.RawResult
                            }));
                            if (Callback != null)
                            {
                                Callback(true);
                            }
                        }
                        else
                        {
                            PSLog.E(CommonLogCategories.Facebook, true)(PSLog.Format(CommonLogCategories.Facebook, "Error posting feed. Error: {0}", new object[]
                            {
                            result.Error
                            }));
                            if (Callback != null)
                            {
                                Callback(false);
                            }
                        }
                    };
                    // The fields mirror PostFeed: the app page link, the title as caption, the
                    // description and the logo picture URL.
                    Dictionary<string, string> formData = new Dictionary<string, string>();
                    formData.Add("link", url);
                    formData.Add("caption", title);
                    formData.Add("description", description);
                    formData.Add("picture", pictureUrl);
                    fbController.API_Me("feed", HttpMethod.POST, onResult, formData);
                }, null, true, false, null);
            }
        }
    }
}
