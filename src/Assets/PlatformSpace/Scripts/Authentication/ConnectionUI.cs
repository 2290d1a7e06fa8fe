/*
 * Turns connection and login failures into on-screen feedback: a reconnect popup, loading popups
 * while connection jobs run, maintenance and update popups, or a return to the login scene with an
 * error message. The Notify methods classify each failure, mostly by error code or login type, and
 * pick one of these outcomes. Several of them first clear the stored token for the platform that
 * failed. ShowReconnectPopup defers the popup until a blocking scene travel finishes. The popup
 * opens again after two seconds if it is dismissed without a button while the connection is
 * neither ready nor busy. OpenLoadingPopup and JobFinished bracket each connection job.
 */
using System.Text.RegularExpressions;
using UnityEngine;
using TaldaRio.Extensions;

namespace TaldaRio
{
    public static class ConnectionUI
    {
        /// <summary>
        /// True while a forced travel to the login scene runs only so the reconnect popup can be
        /// shown afterwards; cleared in that travel's callback.
        /// </summary>
        public static bool IsReconnectPending {get; private set;}

        public const string RECONNECTING_POPUP_TAG = "ConnectionUI.PopupReconnecting";
        public const string LOADING_POPUP_TAG = "ConnectionUI.PopupReconnecting";

        /// <summary>
        /// When a travel is in progress with input blocked, the popup is not shown on the outgoing
        /// scene; instead the login scene is forced and this method runs again once it arrives.
        /// Otherwise any travel is interrupted so the popup opens on the current scene.
        /// </summary>
        static void ShowReconnectPopup(System.Action retry = null)
        {
            if (Traveler.IsTraveling)
            {
                if (WidgetContainer.InputBlocked)
                {
                    IsReconnectPending = true;
                    Traveler.TravelToScene(Traveler.TravelConfig.Force(
                        GetLoginSceneName(), 
                        () => 
                        {
                            IsReconnectPending = false;
                            ShowReconnectPopup(retry);
                        }));
                    return;
                }
                Traveler.Interrrupt();
            } 
            ShowReconnectPopupInternal(retry);
        }
    
        static void ShowReconnectPopupInternal(System.Action retry = null)
        {
            Debug.Log("Displaying Reconnect Popup");
            // With no current scene there is nowhere to attach the popup, so the request is
            // dropped rather than queued.
            var scene = GameController.PersistentInstance.CurrentScene;
            if(scene == null)
            {
                Debug.LogWarning("Current scene is null, not displaying Reconnect Popup");
                return;
            }

            // Repeated failures while the popup is up leave the single existing instance in place
            // instead of stacking new ones.
            if (scene.IsPopupOpen<PopupGeneric>(RECONNECTING_POPUP_TAG))
            {
                Debug.Log("Reconnect Popup already open");
                return;
            }

            scene.OpenPopup<PopupGeneric>((p) =>
            {
                // Placed on the system popup layer and kept on top so it stays above any other
                // popup.
                p.gameObject.SetSortingLayerRecursively("System popups");
                p.AlwaysOnTop = true;

                // Shared by the button handlers and OnPreDestroy of this popup instance; it tells
                // a button press apart from the popup being destroyed some other way.
                bool actionTaken = false;

                p.OnOpen += (popup) =>
                {
                    // A loading popup left open by the failed job is closed once this popup
                    // appears.
                    scene.ClosePopup<PopupLoading>();
                };

                p.OnPreDestroy += (popup) =>
                {
                    try
                    {
                        TalsavikConnection conn = GameController.PersistentInstance.Connection;
                        // Destroyed without a button press while no job is running and the
                        // connection is not ready, the popup is reopened after two seconds; if a
                        // job is running or the connection is ready it stays closed. Exceptions
                        // from this check are caught so destruction carries on.
                        if (!actionTaken && !conn.HasRunningJob() && !conn.IsConnectionReady())
                        {
                            GameController.PersistentInstance.WaitForSecondsAndExec(2f,
                                () => ShowReconnectPopup(retry));
                        }
                    }
                    catch {}
                };

                // On the entry scene the fourth argument is 1, only the accept handler is wired
                // and the close button is hidden; elsewhere it is 2 and the cancel and close
                // buttons send the player to the login scene.
                p.Init(
                    Locales.Instance.Get("PopupGeneric.ConnectionLostTitle"),
                    Locales.Instance.Get("PopupGeneric.ConnectionLostDesc"),
                    GameController.GetCurrentScene().IsEntry ? 1 : 2,
                    "Generic.Reconnect", "Generic.Exit");

                p.buttonAccept.OnTouched = b =>
                {
                    actionTaken = true;
                    // Without a custom retry the connection's own Retry runs; NotifyNetworkError
                    // always supplies one, NotifyConnectionLost does not.
                    if (retry != null)
                        retry();
                    else
                        GameController.PersistentInstance.Connection.Retry();
                    p.Close();
                };

                if(GameController.GetCurrentScene().IsEntry)
                {
                    p.buttonClose.SetActive(false);
                }
                else
                {
                    p.buttonCancel.OnTouched = b =>
                    {
                        actionTaken = true;
                        // Cancel returns to login and clears the stored token; the close handler
                        // below does the same but keeps the token.
                        GameController.PersistentInstance.Connection.ForceDisconnect(
                            DisconnectionFlag.GoToLogin.True,
                            DisconnectionFlag.ClearToken.True,
                            DisconnectionFlag.SfsOnly.False,
                            null);
                        p.Close();
                    };

                    p.buttonClose.OnTouched = b =>
                    {
                        actionTaken = true;
                        GameController.PersistentInstance.Connection.ForceDisconnect(
                            DisconnectionFlag.GoToLogin.True,
                            DisconnectionFlag.ClearToken.False,
                            DisconnectionFlag.SfsOnly.False,
                            null);
                        p.Close();
                    };
                }
            }, null, RECONNECTING_POPUP_TAG);
        }

        static string GetLoginSceneName()
        {
            string loginSceneName = BaseSettings<ProjectSettings>.GetInstance().SceneSettings.LoginSceneName;
            // Falls back to "LoginScene" when the project settings leave the name null or empty.
            return !string.IsNullOrEmpty(loginSceneName)
                ? loginSceneName
                : "LoginScene";
        }
        
        static void GoToLoginAndError(string key)
        {
            GameController.PersistentInstance.CurrentScene.Map(s =>
            {
                // Off the login scene the error is set and a travel to the login scene starts; on
                // it the error is set with its last flag true and no travel happens.
                if (!s.IsLogin)
                {
                    s.SetFrontendError(Locales.Instance.Get(key), -1, false, false);
                    s.TravelToScene(GetLoginSceneName());
                }
                else
                    s.SetFrontendError(Locales.Instance.Get(key), -1, false, true);
            });
        }

        /// <summary>
        /// Closes the loading, maintenance and reconnect popups together, so a finished job or a
        /// new popup starts from a clear screen.
        /// </summary>
        static void CloseLoadingPopups()
        {
            GameController.PersistentInstance.CurrentScene.Map(s =>
            {
                s.ClosePopup<PopupLoading>(LOADING_POPUP_TAG);
                s.ClosePopup<PopupMaintenance>();
                s.ClosePopup<PopupGeneric>(RECONNECTING_POPUP_TAG);
            });
        }

        #region Handling of client job notifications

        public static void OpenLoadingPopup(TalsavikConnection.JobType jobType)
        {
            GameController.PersistentInstance.CurrentScene.Map(s =>
            {
                // No loading popup is shown on the login scene or while travelling; job types
                // without a case below open nothing either.
                if (s.IsLogin || Traveler.IsTraveling)
                {
                    return;
                }

                switch (jobType)
                {
                case TalsavikConnection.JobType.Connect:
                    s.OpenPopup<PopupLoading>(p => 
                        p.SetText(Locales.Instance.Get("PopupLoading.connecting"), string.Empty), null, LOADING_POPUP_TAG);
                    break;
                case TalsavikConnection.JobType.QuickReconnect:
                    s.OpenPopup<PopupLoading>(p => 
                        p.SetText(Locales.Instance.Get("PopupLoading.reconnecting"), string.Empty), null, LOADING_POPUP_TAG);
                    break;
                case TalsavikConnection.JobType.MigrateHost:
                    s.OpenPopup<PopupLoading>(p =>
                        p.SetText(Locales.Instance.Get("PopupLoading.migrating"), string.Empty), null, LOADING_POPUP_TAG);
                    break;
                case TalsavikConnection.JobType.Disconnect:
                // Both disconnect job types share the generic loading text.
                case TalsavikConnection.JobType.SfsDisconnect:
                    s.OpenPopup<PopupLoading>(p => 
                        p.SetText(Locales.Instance.Get("PopupLoading.loading"), string.Empty), null, LOADING_POPUP_TAG);
                    break;
                }
            });
        }

        public static void JobFinished()
        {
            CloseLoadingPopups();
        }

        public static void NotifySFSLoginError(short errorCode)
        {
            // Code mapping: 0 opens the update popup, 1 to 3 the reconnect popup, 4 and 11 the ban
            // message, 5 and 7 the server-full message, 6 the already-logged-in message, and any
            // other code a generic login error.
            switch(errorCode)
            {
            case 0:
                NotifyOldVersion();
                break;
            case 1:
            case 2:
            case 3:
                NotifyNetworkError();
                break;
            case 4:
                GoToLoginAndError("LoginScene.Banned");
                break;
            case 5:
                GoToLoginAndError("LoginScene.ServerFull");
                break;
            case 6:
                GoToLoginAndError("LoginScene.AlreadyLoggedIn");
                break;
            case 7:
                GoToLoginAndError("LoginScene.ServerFull");
                break;
            case 11:
                GoToLoginAndError("LoginScene.Banned");
                break;
            default:
                GoToLoginAndError("PSLoginError.error3");
                break;
            }
        }

        #endregion

        #region User notification intents

        public static void NotifyNetworkError(System.Action retry = null)
        {
            PSLog.E(CommonLogCategories.Connection).Invoke(PSLog.Format(CommonLogCategories.Connection, "Network error"));
            // The default retry is the connection's own Retry, so callers may pass null.
            ShowReconnectPopup(retry ?? new System.Action(GameController.PersistentInstance.Connection.Retry));
        }

        public static void NotifyMaintenance()
        {
            GameController.PersistentInstance.CurrentScene.Map(s =>
            {
                // Existing loading popups are closed first; the maintenance popup's action retries
                // the connection.
                CloseLoadingPopups();
                s.OpenPopup<PopupMaintenance>(
                    p => p.Init(GameController.PersistentInstance.Connection.Retry));
            });
        }

        /// <summary>
        /// Each of these platform error methods first drops the failing platform's stored session
        /// or token, then returns to the login scene with that platform's message.
        /// </summary>
        public static void NotifyFacebookError()
        {
            FacebookAuthentication.DestroyToken();
            GoToLoginAndError("LoginScene.FacebookError");
        }

        public static void NotifyAccountKitError()
        {
            AccountKitAuthentication.ClearToken();
            GoToLoginAndError("PSLoginError.error1");
        }

        public static void NotifyGooglePlusError()
        {
            GPlusAuthentication.Disconnect();
            GoToLoginAndError("LoginScene.GooglePlusError");
        }

        public static void NotifyTalsavikAuthError()
        {
            TalsavikAuthentication.ClearToken();
            GoToLoginAndError("PSLoginError.error1");
        }

        #endregion

        public static void NotifyPlatformAuthFailed(TalsavikConnection.LoginType loginType)
        {
            // Maintenance status is requested before any token is cleared. A null result leads to
            // the reconnect popup; otherwise the platform matching loginType is cleared and its
            // error shown. Login types without a case do nothing.
            TalsavikConnection.Req.RequestMaintenanceStatus(maintenance =>
            {
                if (maintenance == null)
                {
                    ConnectionUI.NotifyNetworkError();
                    return;
                }

                switch (loginType)
                {
                case TalsavikConnection.LoginType.Facebook:
                    ConnectionUI.NotifyFacebookError();
                    break;
                case TalsavikConnection.LoginType.AccountKit:
                    ConnectionUI.NotifyAccountKitError();
                    break;
                case TalsavikConnection.LoginType.GooglePlus:
                    ConnectionUI.NotifyGooglePlusError();
                    break;
                case TalsavikConnection.LoginType.TalsaVik:
                    ConnectionUI.NotifyTalsavikAuthError();
                    break;
                }
            });
        }

        public static void NotifyCredentialsFailed(TalsavikConnection.LoginType loginType, TalsavikCredentials.Error error)
        {
            // Expired, invalid and platform errors go through NotifyPlatformAuthFailed, and
            // account and session errors return to login with the error's own locale key.
            // Cancelled does nothing and leaves the player where they are, and codes without a
            // case are ignored.
            switch (error.ErrorCode)
            {
                case TalsavikCredentials.ErrorCode.ExpiredToken:
                case TalsavikCredentials.ErrorCode.InvalidToken:
                    NotifyPlatformAuthFailed(loginType);
                    break;
                case TalsavikCredentials.ErrorCode.Maintenance:
                    NotifyMaintenance();
                    break;
                case TalsavikCredentials.ErrorCode.UserCreationError:
                case TalsavikCredentials.ErrorCode.ExternalApiError:
                case TalsavikCredentials.ErrorCode.InvalidUserPassword:
                case TalsavikCredentials.ErrorCode.InvalidSession:
                case TalsavikCredentials.ErrorCode.RepeatedEmail:
                case TalsavikCredentials.ErrorCode.InvalidRegistrationData:
                case TalsavikCredentials.ErrorCode.AlreadyLogged:
                    GoToLoginAndError(error.GetLocaleKey());
                    break;
                case TalsavikCredentials.ErrorCode.HTTPError:
                    var text = error.ErrorMessage;
                    // Any "5" followed by two digits in the message, or a refused connection, is
                    // treated as maintenance; e.g. "503 Service Unavailable" opens the maintenance
                    // popup while a timeout message opens the reconnect popup.
                    if (Regex.IsMatch(text, "5\\d\\d")
                        || text.Contains("ECONNREFUSED"))
                        NotifyMaintenance();
                    else
                        NotifyNetworkError();
                    break;
                case TalsavikCredentials.ErrorCode.PlatformError:
                    NotifyPlatformAuthFailed(loginType);
                    break;
                case TalsavikCredentials.ErrorCode.Cancelled:
                    break;
                case TalsavikCredentials.ErrorCode.ParseError:
                    NotifyNetworkError();
                    break;
                case TalsavikCredentials.ErrorCode.Unknown:
                    NotifyNetworkError();
                    break;
            }
        }

        public static void NotifyConfigurationFailed(TalsavikConfiguration.Maintenance? maintenance)
        {
            // Any non-null maintenance value opens the maintenance popup regardless of its
            // content; null takes the network-error path.
            if (maintenance == null)
                NotifyNetworkError();
            else
                NotifyMaintenance();
        }

        public static void NotifyConnectionLost()
        {
            ShowReconnectPopup();
        }

        public static void NotifyOldVersion()
        {
            GameController.PersistentInstance.CurrentScene.Map(s =>
            {
                CloseLoadingPopups();
                // Loading popups are closed before the update popup opens.
                s.OpenPopup<PopupUpdateVersion>((x) => x.Init());
            });
        }
    }
}
