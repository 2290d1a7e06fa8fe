// TalsavikConnection
using TaldaRio.AccountKit;
using TaldaRio.Extensions;
using TaldaRio.FacebookSDK;
using TaldaRio.GorillaAccountDemo;

using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using XUPorterJSON;
using Sfs2X.Entities.Data;
using Sfs2X.Core;

namespace TaldaRio {

	public class TalsavikConnection : MonoBehaviour {

#region Job/Internal

		private static readonly CommonLogCategories CONN_LOG_CATEGORY = CommonLogCategories.Connection;
		private static readonly CommonLogCategories PROP_LOG_CATEGORY = CommonLogCategories.GlobalProperties;

		/// <summary>
		/// Selects the branch taken by RequestCredentials, Status and ClearToken. ClearAllTokens
		/// walks these values from last to first, so TalsaVik is cleared first and Facebook last.
		/// </summary>
		public enum LoginType {
			Facebook,
			GooglePlus,
			AccountKit,
			TalsaVik
		}
		public LoginType CurrentLoginType { get; private set; }

		/// <summary>
		/// The order is meaningful. GetConnectionState returns the first stage whose requirement is
		/// missing, and Retry(LoginType) compares stages with &gt;=. A higher value means more of
		/// the chain (properties, credentials, configuration, socket, login, user variables, room)
		/// is in place.
		/// </summary>
		private enum ConnectionState {
			Disconnected,
			GlobalProperties,
			Credentials,
			Configuration,
			Connected,
			LoggedIn,
			WaitingRoomJoin,
			Ready
		}

		/// <summary>
		/// Values are bit combinations of the constants below: Connect = 1, MigrateHost = 3,
		/// QuickReconnect = 3|8 = 11, Disconnect = 4, SfsDisconnect = 4|8 = 12, OfflineDisconnect =
		/// 4|16 = 20. NextDisconnectStep tests the SFS_ONLY and OFFLINE bits with Has.
		/// </summary>
		public enum JobType : byte {
		    Connect = CONNECTION,
		    MigrateHost = RECONNECTION,
		    QuickReconnect = RECONNECTION | SFS_ONLY,
		    Disconnect = DISCONNECTION,
		    SfsDisconnect = DISCONNECTION | SFS_ONLY,
		    OfflineDisconnect = DISCONNECTION | OFFLINE
		}

		/// <summary>
		/// A single connection job. Identity is the JobId, so a copy of a job compares equal to the
		/// original, while a new job of the same type never does.
		/// </summary>
		private struct Job {
			/// <summary>
			/// Shared static counter. Every Job constructed in the process takes the next id,
			/// starting at 0.
			/// </summary>
			private static long JobIdGen = 0;

			public readonly long JobId;
			public readonly JobType JobType;
			public readonly Action<bool> Callback;

			public Job(JobType type, Action<bool> callback) {
				JobId = JobIdGen++;
				JobType = type;
				// A null callback becomes a no-op, so EndJob and NextStep can invoke Callback
				// without a null check.
				Callback = callback ?? ((_) => {});
			}

		    /// <summary>
		    /// Only JobId is compared. JobType and Callback play no part in equality.
		    /// </summary>
		    public static bool operator ==(Job a, Job b) {
				return a.JobId == b.JobId;
		    }

		    public static bool operator !=(Job a, Job b) {
				return a.JobId != b.JobId;
		    }

		    public override bool Equals(object obj) {
		        return obj is Job && JobId == ((Job) obj).JobId;
		    }

		    /// <summary>
		    /// Mixes in JobType as well. Equal jobs share both JobId and type, so equal values
		    /// still hash alike.
		    /// </summary>
		    public override int GetHashCode() {
		        return JobId.GetHashCode() + JobType.GetHashCode();
		    }
		}

		/// <summary>
		/// Flag bits used to compose JobType. RECONNECTION (3) includes the CONNECTION bit (1).
		/// </summary>
		private const byte CONNECTION = 1;
		private const byte RECONNECTION = 3;
		private const byte DISCONNECTION = 4;
		private const byte SFS_ONLY = 8;
		private const byte OFFLINE = 16;

		/// <summary>
		/// Set once global properties have been received. While false, GetConnectionState reports
		/// Disconnected no matter what the socket is doing.
		/// </summary>
		private bool hasGlobalProperties = false;

		private TalsavikCredentials _currentCredentials;
		private TalsavikConfiguration _currentConfiguration;
		private Job? _currentJob;

		/// <summary>
		/// Setting a non-null value also hands the credentials to GameClient. Assigning null only
		/// clears the local field, and that alone moves GetConnectionState back to
		/// GlobalProperties.
		/// </summary>
		private TalsavikCredentials currentCredentials {
			get {
				return this._currentCredentials;
			}
			set {
				this._currentCredentials = value;
				if (value != null)
					GameClient.Instance.SetCredentials(value);
			}
		}
		/// <summary>
		/// Same pattern as currentCredentials: non-null values are pushed to GameClient, and null
		/// only clears the local field.
		/// </summary>
		private TalsavikConfiguration currentConfiguration {
			get {
				return this._currentConfiguration;
			}
			set {
				this._currentConfiguration = value;
				if (value != null)
					GameClient.Instance.SetConfiguration(value);
			}
		}
		/// <summary>
		/// Every assignment, including null from EndJob, notifies GameController. Code that writes
		/// _currentJob directly would skip that notification.
		/// </summary>
		private Job? currentJob {
			get {
				return this._currentJob;
			}
			set {
				this._currentJob = value;
				GameController.Instance.OnConnectionJobChanged();
			}
		}

		/// <summary>
		/// After this call GetConnectionState reports Disconnected. The next Connect job refetches
		/// the properties, and a Disconnect job started now finishes at once without touching the
		/// socket.
		/// </summary>
		public void ClearGlobalProperties() {
			this.hasGlobalProperties = false;
		}

		/// <summary>
		/// Wires the server events that drive the job state machine. Steps that wait on the server
		/// (connect, login, logout, room join, connection lost) advance only when these handlers
		/// call NextStep, so this must run before any job is started.
		/// </summary>
		public void SetupCallbacks() {
			GameClient client = GameClient.Instance;

			FacebookController.OnDeepLinkChanged += this.OnDeepLinkChanged;

			client.RegisterServerListener(this, SFSEvent.SOCKET_ERROR, OnSocketError);

			client.RegisterServerListener(this, SFSEvent.CONNECTION, OnConnection);
			client.RegisterServerListener(this, SFSEvent.CONNECTION_LOST, OnConnectionLost);
			client.RegisterServerListener(this, SFSEvent.CONNECTION_RETRY, OnConnectionRetry);
			client.RegisterServerListener(this, SFSEvent.CONNECTION_RESUME, OnConnectionResume);

			client.RegisterServerListener(this, SFSEvent.LOGIN, OnLogin);
			client.RegisterServerListener(this, SFSEvent.LOGOUT, OnLogout);
			client.RegisterServerListener(this, SFSEvent.LOGIN_ERROR, OnLoginError);

			client.RegisterServerListener(this, "UserVariablesInitialized", OnUserVariablesInitialized);

			client.RegisterServerListener(this, SFSEvent.ROOM_JOIN, OnRoomJoin);
			client.RegisterServerListener(this, SFSEvent.ROOM_JOIN_ERROR, OnRoomJoinError);
		}
#endregion


#region Request/Response
		public static class Req {
			/// <summary>
			/// Fetches the per-platform property list for the parent game name, using the
			/// lowercased platform in the URL. onError runs both on an HTTP error and when the body
			/// does not parse as a JSON array.
			/// </summary>
			internal static void RequestGlobalProperties(Action<ArrayList> onSuccess, Action onError) {
				string host = GameController.Instance.GameHost;
				string device = GameController.Instance.Platform;
				string gameName = ProjectSettings.GetParentName();

				PSLog.L(PROP_LOG_CATEGORY).Invoke(PSLog.Format(
					PROP_LOG_CATEGORY, "Requesting global properties"
				));

				string url = String.Format("{0}/facebook/game/{1}/deviceProperty/{2}", host, gameName, device.ToLower());
				PSLog.D(PROP_LOG_CATEGORY).Invoke(PSLog.Format(
					PROP_LOG_CATEGORY, "Properties URL: {0}", url
				));

				HTTPClient.GetInstance().Get(url, (HTTPClient.ResponseData response) => {
					if (response.HasError) {
						PSLog.E(PROP_LOG_CATEGORY).Invoke(PSLog.Format(
							PROP_LOG_CATEGORY, "Global properties error: {0}", response.DisplayError
						));
						onError();
					} else {
						PSLog.L(PROP_LOG_CATEGORY).Invoke(PSLog.Format(
							PROP_LOG_CATEGORY, "Global properties ok"
						));
						ArrayList properties = response.Data.arrayListFromJson();
						if (properties == null)
							PSLog.E(PROP_LOG_CATEGORY).Invoke(PSLog.Format(
								PROP_LOG_CATEGORY, "Error parsing global properties: Data:{0}", response.Data
							));
						// A body that is not a JSON array yields null. That case is reported
						// through onError, so the caller never receives a null list.
						if (properties != null)
							onSuccess(properties);
						else
							onError();
					}
				}, 30F);
			}

			/// <summary>
			/// Calls back with null when the request fails. Otherwise it returns the boxed
			/// "maintenance" flag from the JSON body, defaulting to false when the key is absent,
			/// so callers can tell "check failed" apart from "not in maintenance".
			/// </summary>
			internal static void RequestMaintenanceStatus(Action<bool?> callback) {
				string host = GameController.Instance.GameHost;
				string gameName = ProjectSettings.GetGameName();
				PSLog.L(PROP_LOG_CATEGORY).Invoke(PSLog.Format(
					PROP_LOG_CATEGORY, "Checking for maintenance"
				));
				string url = String.Format("{0}/home/game/{1}/maintenance", host, gameName);
				HTTPClient.Instance.Get(url, (HTTPClient.ResponseData response) => {
					if (response.HasError) {
						PSLog.W(CONN_LOG_CATEGORY).Invoke(PSLog.Format(
							CONN_LOG_CATEGORY, "Maintenance check failed (connection error?)"
						));
						callback(null);
					} else {
						PSLog.L(CONN_LOG_CATEGORY).Invoke(PSLog.Format(
							CONN_LOG_CATEGORY, "Maintenance check result: {0}", response.Data
						));
						Hashtable json = response.Data.hashtableFromJson();
						callback(json.GetOrDefault("maintenance", false).Box());
					}
				}, 5F);
			}

			/// <summary>
			/// Resolves platform credentials for the given login type and exchanges them for
			/// TalsavikCredentials. Exactly one of onSuccess or onError is expected per path. A
			/// null error means the platform sign-in itself failed, which NextConnectStep reports
			/// as a platform auth failure.
			/// </summary>
			internal static void RequestCredentials(LoginType loginType, Action<TalsavikCredentials> onSuccess, Action<TalsavikCredentials.Error?> onError) {
				PSLog.L(CONN_LOG_CATEGORY).Invoke(PSLog.Format(
					CONN_LOG_CATEGORY, "Requesting credentials"
				));
				switch (loginType) {
					case LoginType.Facebook:
						FacebookAuthentication.WithLoggedInAccount((Facebook.Unity.AccessToken token) => {
							FacebookAuthentication.RequestCredentials(token,
								credentials => {
									PSLog.L(CONN_LOG_CATEGORY).Invoke(PSLog.Format(
										CONN_LOG_CATEGORY, "Facebook credentials ok"
									));
									onSuccess(credentials);
								},
								error => {
									PSLog.E(CONN_LOG_CATEGORY).Invoke(PSLog.Format(
										CONN_LOG_CATEGORY, "Facebook credentials error: {0}", error.DebugText()
									));
									onError(error.Box());
								}
							);
						},
						error => {
							PSLog.E(CONN_LOG_CATEGORY).Invoke(PSLog.Format(
								CONN_LOG_CATEGORY, "Facebook token error: {0}", error.DebugText()
							));
							// A Facebook token failure is passed on as null rather than as a
							// credentials error.
							onError(null);
						});
						break;

					case LoginType.AccountKit:
						AccountKitAuthentication.Status(
							statusToken => {
								PSLog.L(CONN_LOG_CATEGORY).Invoke(PSLog.Format(
									CONN_LOG_CATEGORY, "AccountKit status ok"
								));
								onSuccess(statusToken);
							},
							statusError => {
								// The status check failed, so a fresh AccountKit login is started.
								// It uses the phone-or-email choice and the identifier saved in
								// PlayerPrefs, with email used whenever savedIsPhone is not 1.
								int savedIsPhone = PlayerPrefs.GetInt("savedIsPhone", 0);
								TaldaRio.AccountKit.LoginType type = (savedIsPhone == 1) ? TaldaRio.AccountKit.LoginType.PhoneNumber : TaldaRio.AccountKit.LoginType.EmailAddress;
								string saveEmailOrPhone = PlayerPrefs.GetString("savedEmailOrPhone", null);

								AccountKitAuthentication.Login(type, saveEmailOrPhone,
									authCode => {
										PSLog.L(CONN_LOG_CATEGORY).Invoke(PSLog.Format(
											CONN_LOG_CATEGORY, "AccountKit login ok"
										));
										string saveName = PlayerPrefs.GetString("savedUsername", null);
										if (saveName == null || saveName == String.Empty) {
											if (savedIsPhone == 0) {
												string[] tokens = saveEmailOrPhone.Split('@');
												saveName = tokens[0];

												PlayerPrefs.SetString("savedUsername", saveName);
												PlayerPrefs.Save();
											}
										}
										// Maps the saved preference to a gender string: 0 gives
										// "FEMALE" and 1 gives "MALE". The default -1 (never
										// saved), or any other value, sends null.
										int savedMale = PlayerPrefs.GetInt("savedMale", -1);
										string gender;
										switch(savedMale) {
											case 0: gender = "FEMALE"; break;
											case 1: gender = "MALE"; break;
											default: gender = null; break;
										}

										AccountKitAuthentication.RequestCredentials(authCode, saveName, gender,
											credentials => {
												PSLog.L(CONN_LOG_CATEGORY).Invoke(PSLog.Format(
													CONN_LOG_CATEGORY, "AccountKit credentials ok"
												));
												onSuccess(credentials);
											},
											error => {
												PSLog.E(CONN_LOG_CATEGORY).Invoke(PSLog.Format(
													CONN_LOG_CATEGORY, "AccountKit credentials error: {0}", error.DebugText()
												));
												onError(error);
											}
										);
									},
									loginError => {
									PSLog.E(CONN_LOG_CATEGORY).Invoke(PSLog.Format(
										CONN_LOG_CATEGORY, "AccountKit login error: {0}", loginError.DebugText()
									));
										onError(loginError);
									}
								);
							}
						);
						break;

					case LoginType.GooglePlus:
						GPlusAuthentication.WithLoggedInAccount((GPlusAuthentication.GPlusCredentials gpc) => {
							GPlusAuthentication.RequestCredentials(gpc,
								credentials => {
									PSLog.L(CONN_LOG_CATEGORY).Invoke(PSLog.Format(
										CONN_LOG_CATEGORY, "Google Plus credentials ok"
									));
									onSuccess(credentials);
								},
								error => {
									PSLog.E(CONN_LOG_CATEGORY).Invoke(PSLog.Format(
										CONN_LOG_CATEGORY, "Google Plus credentials error: {0}", error.DebugText()
									));
									onError(error.Box());
								}
							);
						}, error => {
							PSLog.E(CONN_LOG_CATEGORY).Invoke(PSLog.Format(
								CONN_LOG_CATEGORY, "Google Plus token error: {0}", error.DebugText()
							));
							onError(error.Box());
						});
						break;

					case LoginType.TalsaVik:
						TalsavikAuthentication.Status(
							credentials => {
								PSLog.L(CONN_LOG_CATEGORY).Invoke(PSLog.Format(
									CONN_LOG_CATEGORY, "TalsaVik status ok (status)"
								));
								onSuccess(credentials);
							},
							statusError => {
								// Login returns whether it could start a login attempt. When it
								// returns false, neither of its callbacks is relied on, and the
								// original status error is reported instead.
								bool loggedIn = TalsavikAuthentication.Login(
									credentials => {
										PSLog.L(CONN_LOG_CATEGORY).Invoke(PSLog.Format(
											CONN_LOG_CATEGORY, "TalsaVik credentials ok (login)"
										));
										onSuccess(credentials);
									},
									loginError => {
										PSLog.E(CONN_LOG_CATEGORY).Invoke(PSLog.Format(
											CONN_LOG_CATEGORY, "TalsaVik credentials error: {0}", loginError.DebugText()
										));
										onError(loginError);
									}
								);
								if (!loggedIn) {
									PSLog.E(CONN_LOG_CATEGORY).Invoke(PSLog.Format(
										CONN_LOG_CATEGORY, "TalsaVik status error (and no username/password saved): {0}", statusError.DebugText()
									));
									onError(statusError);
								}
							}
						);
						break;
				}
			}

			/// <summary>
			/// Builds the server-config request with device and game version, plus an optional
			/// lastServer hint. The response is parsed into either a maintenance result or a
			/// configuration. HTTP failures call onError with null, while maintenance calls onError
			/// with the parsed value.
			/// </summary>
			internal static void RequestConfiguration(Action<TalsavikConfiguration> onSuccess, Action<TalsavikConfiguration.Maintenance?> onError, string preferredHost = null, int preferredPort = -1) {
				string host = GameController.Instance.GameHost;
				string gameName = BaseAuthentication.ExtraParams.GameName;
				string url = String.Format("{0}/facebook/game/{1}/sfsConfig.xml", host, gameName);

				Dictionary<string, string> extraParams = new Dictionary<string, string> {
                    { "device", BaseAuthentication.ExtraParams.Device },
					{ "gameVersion", GameClient.Instance.GameVersion.ToString() }
				};
				// An explicit host and port win, but only when the host is non-empty and the port
				// is positive. Otherwise the cached configuration from a previous connect is used
				// as the hint.
				if (!String.IsNullOrEmpty(preferredHost) && preferredPort > 0) {
					extraParams.Add("lastServer", String.Format("{0}:{1}", preferredHost, preferredPort));
				} else {
					TalsavikConfiguration cachedConfig = TalsavikConfiguration.LoadCache();
					if (cachedConfig != null) {
						DateTime cacheTimestamp = TimeUtils.DateTimeFromUnixTimestampMilliseconds(cachedConfig.Timestamp);
						// The cache counts only when it is at most one hour old. A cache written
						// 40 minutes ago (0.67 h) adds lastServer, while one written 90 minutes
						// ago (1.5 h) is ignored.
						if ((DateTime.UtcNow - cacheTimestamp).TotalHours <= 1F)
							extraParams.Add("lastServer", String.Format("{0}:{1}", cachedConfig.Host, cachedConfig.Port));
					}
				}
				
				url = url.BuildURL(extraParams);

				PSLog.L(CONN_LOG_CATEGORY).Invoke(PSLog.Format(
					CONN_LOG_CATEGORY, "Requesting configuration at {0}", url
				));
				HTTPClient.GetInstance().Get(url, (HTTPClient.ResponseData response) => {
					if (response.HasError) {
						PSLog.W(CONN_LOG_CATEGORY).Invoke(PSLog.Format(
							CONN_LOG_CATEGORY, "Configuration error: {0}", response.DisplayError
						));
						onError(null);
					} else {
						TalsavikConfiguration.Parse(response.Data).Match(
							maintenance => {
								PSLog.W(CONN_LOG_CATEGORY).Invoke(PSLog.Format(
									CONN_LOG_CATEGORY, "Configuration error: {0}", maintenance.DebugText()
								));
								onError(maintenance);
							},
							configuration => {
								PSLog.L(CONN_LOG_CATEGORY).Invoke(PSLog.Format(
									CONN_LOG_CATEGORY, "Configuration ok"
								));
								onSuccess(configuration);
							}
						);
					}
				}, 30F);
			}
		}

		/// <summary>
		/// Performs the platform-specific account link for MatchAccount. It receives the current
		/// Talsavik token and must call exactly one of the two callbacks.
		/// </summary>
		public delegate void AccountMatcher(string talsavikToken, Action<TalsavikCredentials> onSuccess, Action<TalsavikCredentials.Error> onError);

		/// <summary>
		/// Returns immediately when properties are already held, unless force is set. With force
		/// set and properties already held, the request still runs, but GameController is not
		/// notified again because of the flag check.
		/// </summary>
		public void TryRequestGlobalProperties(Action onSuccess, Action onError, bool force = false) {
			if (!force && this.hasGlobalProperties) {
				onSuccess();
			} else {
				Req.RequestGlobalProperties(properties => {
					if (!this.hasGlobalProperties) {
						this.hasGlobalProperties = true;
						GameController.Instance.OnReceivedGlobalProperties(properties);
					}

					onSuccess();
				}, onError);
			}
		}

		/// <summary>
		/// Uses the maintenance endpoint as a reachability probe. Only a failed request (null) is
		/// treated as lost connectivity. A true or false answer means the server is reachable, and
		/// nothing is done.
		/// </summary>
		public void HintConnectionLost() {
			PSLog.W(CONN_LOG_CATEGORY).Invoke(PSLog.Format(
				CONN_LOG_CATEGORY, "Connection may be lost"
			));

			Req.RequestMaintenanceStatus(maintenance => {
				if (maintenance == null) {
					if (this.currentJob.HasValue) {
						PSLog.W(CONN_LOG_CATEGORY).Invoke(PSLog.Format(
							CONN_LOG_CATEGORY, "Connection has been lost, but a connection job is already running"
						));
					} else if (GameClient.Instance.IsTheoreticallyConnected) { // No tenemos job activo y el cliente esta "conectado"
						PSLog.L(CONN_LOG_CATEGORY).Invoke(PSLog.Format(
							CONN_LOG_CATEGORY, "Connection lost and the SFS didn't tell us, disconnecting"
						));
						// No job is running and GameClient still believes it is connected. The
						// offline disconnect skips the logout request and shows the
						// lost-connection notice once it ends.
						this.StartJob(JobType.OfflineDisconnect, (_) => ConnectionUI.NotifyConnectionLost(), DisconnectionFlag.Silent.False);
					}
				}
			});
		}

		/// <summary>
		/// On pause, drops only the SFS connection while keeping credentials, configuration and
		/// tokens, so resuming can reconnect directly. On resume, Retry does nothing if a job is
		/// already running.
		/// </summary>
		public void DisconnectOnApplicationPause(bool pauseStatus) {
			if (pauseStatus) {
				ForceDisconnect(
					DisconnectionFlag.GoToLogin.False,
					DisconnectionFlag.ClearToken.False,
					DisconnectionFlag.SfsOnly.True,
					(_) => {
						Scene scene = GameController.Instance.CurrentScene;
						// After the pause-time disconnect, a reconnect is attempted only if the
						// current scene is not showing its paused state.
						scene.Map(s => {
							if(!s.IsPaused) // Si no hay una paused popup en pantalla, seguimos
								Retry();
						});
					}
				);
			} else {
				Retry();
			}
		}
#endregion

#region Estado/Control
		/// <summary>
		/// Starts a Connect job only when no job is running. A running job is left untouched.
		/// </summary>
		public void Retry() {
			if (!this.currentJob.HasValue) {
				this.StartJob(JobType.Connect);
			}
		}

		/// <summary>
		/// Switching login type while at least Connected disconnects first, then reconnects with
		/// the new type. Below Connected, the old credentials are discarded so the Connect job
		/// requests new ones for the new type.
		/// </summary>
		public void Retry(LoginType loginType) {
			if (loginType != CurrentLoginType) {
				CurrentLoginType = loginType;
				if (GetConnectionState() >= ConnectionState.Connected) { 
					this.StartJob(JobType.Disconnect, _ => this.Retry());
				} else {
					this.currentCredentials = null;
					// StartJob ends any job that is still running with false before starting this
					// one.
					this.StartJob(JobType.Connect);
				}
			} else {
				CurrentLoginType = loginType;
				Retry();
			}
		}

		/// <summary>
		/// Requests a configuration with the target as the lastServer hint before touching the
		/// connection. If that fails, the current connection is kept and callback(false) runs.
		/// </summary>
		public void MigrateHost(HostItem target, Action<bool> callback = null) {
			PSLog.L(CONN_LOG_CATEGORY).Invoke(PSLog.Format(
				CONN_LOG_CATEGORY, "Migrating host..."
			));
			callback = callback ?? ((_) => {});
			Req.RequestConfiguration(configuration => {
				PSLog.L(CONN_LOG_CATEGORY).Invoke(PSLog.Format(
					CONN_LOG_CATEGORY, "Received new configuration"
				));
				// The new configuration is applied only after the Disconnect job finishes, because
				// a full disconnect clears currentConfiguration. The MigrateHost job then finds
				// credentials null, requests them, and skips the configuration request because one
				// is already set.
				this.StartJob(JobType.Disconnect, ok => {
					if (ok) {
						this.currentConfiguration = configuration;
						this.StartJob(JobType.MigrateHost, callback);
					} else {
						callback(false);
					}
				});
			}, maintenance => {
				ConnectionUI.NotifyConfigurationFailed(maintenance);
				callback(false);
			}, target.Host, target.Port);
		}

		/// <summary>
		/// onCompleted reports the outcome of the Facebook link. MatchAccount itself then continues
		/// with disconnect and reconnect on success.
		/// </summary>
		public void MatchFacebookAccount(Action<bool> onCompleted = null) {
			this.MatchAccount(LoginType.Facebook, (string talsavikToken, Action<TalsavikCredentials> onSuccess, Action<TalsavikCredentials.Error> onError) => {
				FacebookAuthentication.WithLoggedInAccount(token => {
					PSLog.L(CONN_LOG_CATEGORY).Invoke(PSLog.Format(
						CONN_LOG_CATEGORY, "Facebook token ok (matching)"
					));
					FacebookAuthentication.MatchFacebookAccount(token, talsavikToken, cred => {
						onSuccess(cred);
						if (onCompleted != null)
							onCompleted(true);
					}, error => {
						onError(error);
						if (onCompleted != null)
							onCompleted(false);
					});
				}, error => {
					onError(error);
					if (onCompleted != null)
						onCompleted(false);
				});
			});
		}

		public void MatchGPlusAccount() {
			this.MatchAccount(LoginType.GooglePlus, (string talsavikToken, Action<TalsavikCredentials> onSuccess, Action<TalsavikCredentials.Error> onError) => {
				GPlusAuthentication.WithLoggedInAccount(gpc => {
					PSLog.L(CONN_LOG_CATEGORY).Invoke(PSLog.Format(
						CONN_LOG_CATEGORY, "GooglePlus token ok (matching)"
					));
					GPlusAuthentication.MatchGPlusAccount(gpc, talsavikToken, onSuccess, onError);
				}, onError);
			});
		}

		/// <summary>
		/// Links the current Talsavik account to another platform. It requires a non-empty token
		/// from the current credentials, and logs and returns when there is none. On success it
		/// clears the old platform token, disconnects, and reconnects as the new login type with
		/// the returned credentials.
		/// </summary>
		private void MatchAccount(LoginType loginType, AccountMatcher matcher) {
			string talsavikToken = this.currentCredentials?.TalsavikToken;
			if (String.IsNullOrEmpty(talsavikToken)) {
				PSLog.W(CONN_LOG_CATEGORY).Invoke(PSLog.Format(
					CONN_LOG_CATEGORY, "Cannot match account because talsavikToken is null or empty"
				));
			} else {		
				LoginType prevLoginType = CurrentLoginType;
				matcher(talsavikToken, (TalsavikCredentials credentials) => {
					// Captured before the disconnect, which nulls both fields. Restoring
					// credentials and configuration afterwards lets the Connect job go straight to
					// the socket connect step.
					TalsavikConfiguration configuration = this.currentConfiguration;
					this.ClearToken(prevLoginType, () => {
						this.StartJob(JobType.Disconnect, ok => {
							if (ok) {
								CurrentLoginType = loginType;
								this.currentCredentials = credentials;
								this.currentConfiguration = configuration;
								this.StartJob(JobType.Connect, (_) => {
									PSLog.L(CONN_LOG_CATEGORY).Invoke(PSLog.Format(
										CONN_LOG_CATEGORY, "Successfully matched account"
									));
									Scene.ReloadScene();
								});
							} else {
								PSLog.L(CONN_LOG_CATEGORY).Invoke(PSLog.Format(
									CONN_LOG_CATEGORY, "Account matching aborted, reconnecting just in case"
								));
								// The disconnect did not complete cleanly, so a plain Connect is
								// attempted under the unchanged login type.
								this.Retry();
							}
						});
					});
				}, error => {
					ConnectionUI.NotifyCredentialsFailed(loginType, error);
				});
			}
		}
#endregion


#region Deeplinking/Login

		/// <summary>
		/// Acts only when newLink is still the current deep link and differs from oldLink. A link
		/// superseded while this call was queued is dropped.
		/// </summary>
		private void OnDeepLinkChanged(Uri oldLink, Uri newLink) {
			if (newLink != FacebookController.DeepLink) {
				PSLog.L(CONN_LOG_CATEGORY).Invoke(PSLog.Format(
					CONN_LOG_CATEGORY, "Cancelled outdated deep link activation"
				));
			} else if (newLink != null && !newLink.Equals(oldLink)) {
				if (this.HasRunningJob()) {
					PSLog.L(CONN_LOG_CATEGORY).Invoke(PSLog.Format(
						CONN_LOG_CATEGORY, "Connection job already running ({0}), deeplink postponed", this.currentJob.Value.JobType
					));
					// While a job runs, the same check is repeated every 5 seconds until the job
					// ends or the link changes.
					this.WaitForSecondsAndExec(5F, () =>
						this.OnDeepLinkChanged(oldLink, newLink)
					);
				} else if (this.IsConnectionReady()) {
					PSLog.L(CONN_LOG_CATEGORY).Invoke(PSLog.Format(
						CONN_LOG_CATEGORY, "Reconnecting for deeplink activation: {0}", newLink
					));
					// Dropping only the SFS connection and then the credentials makes the next
					// Connect request new credentials, while global properties and configuration
					// are kept.
					this.StartJob(JobType.SfsDisconnect, (_) => {
						this.currentCredentials = null;
						this.Retry();
					});
				} else {
					PSLog.L(CONN_LOG_CATEGORY).Invoke(PSLog.Format(
						CONN_LOG_CATEGORY, "Not connected nor reconnecting, next try will have the deep linking info anyway, let's wait"
					));
				}
			}
		}
#endregion


#region Status/Hard Disconnect (logout)

		public void Status(Action<bool> callback) {
			this.Status(this.CurrentLoginType, callback);
		}

		/// <summary>
		/// Calls back with whether the given platform currently has a usable session. The Facebook
		/// case also requires the SDK to initialise. This never starts a connection job.
		/// </summary>
		public void Status(LoginType loginType, Action<bool> callback) {
			switch (loginType) {
				case LoginType.Facebook:
					FacebookAuthentication.WithInitializedSDK(ok => {
						callback(ok && FacebookAuthentication.IsFacebookReady());
					});
					break;
				case LoginType.AccountKit:
					AccountKitAuthentication.Status(
						status => {
							callback(true);
						},
						error => {
							callback(false);
						}
					);
					break;
				case LoginType.GooglePlus:
					GPlusAuthentication.Status(
						gpc => {
							callback(true);
						},
						() => {
							callback(false);
						}
					);
					break;
				case LoginType.TalsaVik:
					TalsavikAuthentication.Status(
						credentials => {
							PSLog.L(CONN_LOG_CATEGORY).Invoke(PSLog.Format(
								CONN_LOG_CATEGORY, "TalsaVik status ok"
							));
							callback(true);
						},
						error => {
							PSLog.E(CONN_LOG_CATEGORY).Invoke(PSLog.Format(
								CONN_LOG_CATEGORY, "TalsaVik status error: {0}", error.DebugText()
							));
							callback(false);
						}
					);
					break;
			}
		}

		/// <summary>
		/// Disconnects through the job machine. goToLogin also travels to the login scene, but only
		/// when not already there. clearToken logs out of every platform first. sfsOnly keeps
		/// credentials and configuration.
		/// </summary>
		public void ForceDisconnect(DisconnectionFlag.GoToLogin goToLogin, DisconnectionFlag.ClearToken clearToken = DisconnectionFlag.ClearToken.False, DisconnectionFlag.SfsOnly sfsOnly = DisconnectionFlag.SfsOnly.False, Action<bool> callback = null) {
			PSLog.L(CONN_LOG_CATEGORY).Invoke(PSLog.Format(
				CONN_LOG_CATEGORY, "ForceDisconnect requested, goToLogin:{0}, clearToken:{1}, sfsOnly::{2}", goToLogin, clearToken, sfsOnly
			));

			bool willTravelToLogin = false;
			DisconnectionFlag.Silent silent = DisconnectionFlag.Silent.False;
			// Input is blocked and the loading popup suppressed because the scene is about to
			// change.
			if (goToLogin == DisconnectionFlag.GoToLogin.True && !GameController.Instance.CurrentScene.IsLogin) {
				GameController.GetCurrentScene().BlockInputMutex();
				willTravelToLogin = true;
				silent = DisconnectionFlag.Silent.True;
			}

			// Travel happens after the job ends, whatever its result. "LoginScene" is the fallback
			// when no login scene name is configured.
			Action<bool> onFinished = result => {
				if (willTravelToLogin) {
					string name = ProjectSettings.GetInstance().SceneSettings.LoginSceneName;
					GameController.Instance.CurrentScene.TravelToScene(String.IsNullOrEmpty(name) ? "LoginScene" : name);
				}
				if (callback != null)
					callback(result);
			};

			JobType jobType = sfsOnly == DisconnectionFlag.SfsOnly.True ? JobType.SfsDisconnect : JobType.Disconnect;

			if (clearToken == DisconnectionFlag.ClearToken.False) {
				this.StartJob(jobType, onFinished, silent);
			} else {
				this.ClearAllTokens(() => {
					this.StartJob(jobType, onFinished, silent);
				});
			}
		}

		/// <summary>
		/// Clears the stored session for one platform. The callback always runs exactly once,
		/// including after a TalsaVik logout error, so chained clears in ClearTokensFor cannot
		/// stall.
		/// </summary>
		private void ClearToken(LoginType loginType, Action callback) {
			switch (loginType) {
				case LoginType.Facebook:
					if (FacebookAuthentication.IsFacebookReady()) {
						PSLog.L(CONN_LOG_CATEGORY).Invoke(PSLog.Format(
							CONN_LOG_CATEGORY, "Cleared facebook token"
						));
						FacebookAuthentication.DestroyToken();
					}
					callback();
					break;

				case LoginType.AccountKit:
					PSLog.L(CONN_LOG_CATEGORY).Invoke(PSLog.Format(
						CONN_LOG_CATEGORY, "Cleared AccountKit account"
					));
					AccountKitAuthentication.ClearToken();
					// The saved username is removed so the next AccountKit login derives it again.
					PlayerPrefs.DeleteKey("savedUsername");
					callback();
					break;

				case LoginType.GooglePlus:
					if (GPlusAuthentication.IsConnected()) {
						PSLog.L(CONN_LOG_CATEGORY).Invoke(PSLog.Format(
							CONN_LOG_CATEGORY, "Cleared Google+ account"
						));
						GPlusAuthentication.Disconnect();
					}
					callback();
					break;

				case LoginType.TalsaVik:
					TalsavikAuthentication.Logout(
						() => {
							PSLog.L(CONN_LOG_CATEGORY).Invoke(PSLog.Format(
								CONN_LOG_CATEGORY, "TalsaVik logout ok"
							));
							callback();
						},
						error => {
							PSLog.E(CONN_LOG_CATEGORY).Invoke(PSLog.Format(
								CONN_LOG_CATEGORY, "TalsaVik logout error: {0}", error.DebugText()
							));
							callback();
						}
					);
					break;
			}
		}

		/// <summary>
		/// Clears every login type in turn and calls callback after the last one.
		/// </summary>
		private void ClearAllTokens(Action callback) {
			List<LoginType> pendingLoginTypes = new List<LoginType>();
			foreach (LoginType loginType in typeof(LoginType).EnumValues())
				pendingLoginTypes.Add(loginType);

			ClearTokensFor(pendingLoginTypes, callback);
		}

		/// <summary>
		/// Clears the last entry, and only after its callback removes that entry and recurses. A
		/// null or empty list calls callback at once. The list is mutated, so callers pass a list
		/// they own.
		/// </summary>
		private void ClearTokensFor(List<LoginType> pendingLoginTypes, Action callback) {
			if (pendingLoginTypes != null && pendingLoginTypes.Count > 0) {
				LoginType loginType = pendingLoginTypes[pendingLoginTypes.Count - 1];
				ClearToken(loginType, () => {
					if (pendingLoginTypes.Count > 0)
						pendingLoginTypes.RemoveAt(pendingLoginTypes.Count - 1);
					ClearTokensFor(pendingLoginTypes, callback);
				});
			} else {
				callback();
			}
		}
#endregion


#region Connection Job/State Machine
		/// <summary>
		/// Derives the stage from held data and GameClient flags. The checks run in order, so the
		/// first missing requirement decides the result even if later flags happen to be set.
		/// </summary>
		private ConnectionState GetConnectionState() {
			if (!this.hasGlobalProperties) return ConnectionState.Disconnected;
			if (this.currentCredentials == null) return ConnectionState.GlobalProperties;
			if (this.currentConfiguration == null) return ConnectionState.Credentials;
			if (!GameClient.Instance.IsConnected) return ConnectionState.Configuration;
			if (!GameClient.Instance.IsLoggedIn) return ConnectionState.Connected;
			if (!GameClient.Instance.UserVariablesInitialized) return ConnectionState.LoggedIn;
			if (!GameClient.Instance.IsInRoom) return ConnectionState.WaitingRoomJoin;
			return ConnectionState.Ready;
		}

		public bool IsConnectionReady() {
			return this.GetConnectionState() == ConnectionState.Ready;
		}

		public bool HasRunningJob() {
			return this._currentJob.HasValue;
		}

		/// <summary>
		/// Replaces any running job. The old job ends with false and its callback runs before the
		/// new job takes its first step.
		/// </summary>
		private void StartJob(JobType type, Action<bool> callback = null, DisconnectionFlag.Silent silent = DisconnectionFlag.Silent.False) {
			// The loading popup is skipped for silent jobs and when a job of the same type is
			// already running, so an identical restart does not open a second popup.
			if (silent == DisconnectionFlag.Silent.False && !(this.currentJob.HasValue && this.currentJob.Value.JobType == type))
				ConnectionUI.OpenLoadingPopup(type);

			if (this.currentJob != null)
				this.EndJob(false);
			PSLog.L(CONN_LOG_CATEGORY).Invoke(PSLog.Format(
				CONN_LOG_CATEGORY, "StartJob {0}", type
			));
			Job job = new Job(type, callback);
			this.currentJob = job;
			this.NextStep(job, firstStep: true);
		}

		/// <summary>
		/// currentJob is cleared before the callback runs. That lets callbacks such as Retry or
		/// StartJob start a new job without ending themselves.
		/// </summary>
		private void EndJob(bool result) {
			if (this.currentJob != null) {
				PSLog.L(CONN_LOG_CATEGORY).Invoke(PSLog.Format(
					CONN_LOG_CATEGORY, "EndJob {0}", this.currentJob.Value.JobType
				));
				Action<bool> callback = this.currentJob.Value.Callback;
				this.currentJob = null;
				callback(result);
			} else {
				PSLog.W(CONN_LOG_CATEGORY).Invoke(PSLog.Format(
					CONN_LOG_CATEGORY, "EndJob: no job!"
				));
			}
		}

		/// <summary>
		/// Entry point for every job step, both initial and event-driven. It dispatches on job
		/// type, and each step handler reads GetConnectionState to decide what to do next.
		/// </summary>
		private void NextStep(Job job, bool firstStep = false) {
			PSLog.L(CONN_LOG_CATEGORY).Invoke(PSLog.Format(
				CONN_LOG_CATEGORY, "NextStep (job: {0}) reached {1}", job.JobType, this.GetConnectionState()
			));

			// A job that was replaced while its async step was pending gets Callback(false) and
			// does not advance. If no job is current, the passed job is made current again.
			if (this.currentJob != null && this.currentJob.Value != job) {
				PSLog.W(CONN_LOG_CATEGORY).Invoke(PSLog.Format(
					CONN_LOG_CATEGORY, "Inconsistent connection jobs, running:{0} current:{1}", job.JobType, this.currentJob.Value.JobType
				));
				job.Callback(false);
			} else {
				this.currentJob = job;
				switch (job.JobType) {
					case JobType.Connect:
					case JobType.MigrateHost:
						this.NextConnectStep(job, firstStep);
						break;
					case JobType.Disconnect:
					case JobType.SfsDisconnect:
					case JobType.OfflineDisconnect:
						this.NextDisconnectStep(job, firstStep);
						break;
					case JobType.QuickReconnect:
						this.NextQuickReconnectStep(job, firstStep);
						break;
				}
			}
		}

		/// <summary>
		/// Each state either starts one async request that ends in NextStep, or waits for a server
		/// event that calls NextStep. A failure ends the job with false.
		/// </summary>
		private void NextConnectStep(Job job, bool firstStep) {
			switch (GetConnectionState()) {
				case ConnectionState.Disconnected:
					this.TryRequestGlobalProperties(() => {
						this.NextStep(job);
					}, () => {
						ConnectionUI.NotifyNetworkError();
						this.EndJob(false);
					});
					break;
				case ConnectionState.GlobalProperties:
					Req.RequestCredentials(this.CurrentLoginType, credentials => {
						this.currentCredentials = credentials;
						this.NextStep(job);
					}, error => {
						if (error.HasValue) {
							ConnectionUI.NotifyCredentialsFailed(CurrentLoginType, error.Value);
						} else {
							ConnectionUI.NotifyPlatformAuthFailed(CurrentLoginType);
						}
						this.EndJob(false);
					});
					break;
				case ConnectionState.Credentials:
					Req.RequestConfiguration(configuration => {
						this.currentConfiguration = configuration;
						this.NextStep(job);
					}, error => {
						ConnectionUI.NotifyConfigurationFailed(error);
						this.EndJob(false);
					});
					break;
				// Nothing advances here directly. OnConnection resumes the job once the socket
				// result arrives.
				case ConnectionState.Configuration:
					GameClient.Instance.Connect();
					break;
				case ConnectionState.Connected:
					// The configuration is cached once the socket is up, so later configuration
					// requests can send it as the lastServer hint.
					this.currentConfiguration.SaveCache();

					if (!GameClient.Instance.SendLogin()) {
						PSLog.E(CONN_LOG_CATEGORY).Invoke(PSLog.Format(
							CONN_LOG_CATEGORY, "Could not send login request, (connection error?)"
						));
						ConnectionUI.NotifyNetworkError();
						this.EndJob(false);
					}
					break;
				// These states wait for server events. OnUserVariablesInitialized sends
				// client-ready, and OnRoomJoin resumes the job to reach Ready.
				case ConnectionState.LoggedIn:
					break;
				case ConnectionState.WaitingRoomJoin:
					break;
				case ConnectionState.Ready:
					ConnectionUI.JobFinished();
					this.EndJob(true);
					break;
			}
		}

		/// <summary>
		/// Unwinds the connection one stage per step. A full Disconnect from Ready runs: logout,
		/// then on OnLogout the socket disconnect, then on OnConnectionLost the configuration is
		/// cleared, then the credentials, then the job ends true. Global properties are never
		/// cleared here.
		/// </summary>
		private void NextDisconnectStep(Job job, bool firstStep) {
			switch (this.GetConnectionState()) {
				case ConnectionState.Disconnected:
				case ConnectionState.GlobalProperties:
					ConnectionUI.JobFinished();
					this.EndJob(true);
					break;
				case ConnectionState.Credentials:
					// SFS_ONLY jobs stop once the socket is closed and keep credentials and
					// configuration.
					if (job.JobType.Has(SFS_ONLY)) goto case ConnectionState.Disconnected;
					this.currentCredentials = null;
					this.NextStep(job);
					break;
				case ConnectionState.Configuration:
					if (job.JobType.Has(SFS_ONLY)) goto case ConnectionState.Disconnected;
					this.currentConfiguration = null;
					this.NextStep(job);
					break;
				case ConnectionState.Connected:
					GameClient.Instance.Disconnect();
					break;
				case ConnectionState.LoggedIn:
				case ConnectionState.WaitingRoomJoin:
				case ConnectionState.Ready:
					// OFFLINE jobs skip the logout request and close the socket directly.
					if (job.JobType.Has(OFFLINE)) goto case ConnectionState.Connected;
					if (!GameClient.Instance.SendLogout()) {
						PSLog.W(CONN_LOG_CATEGORY).Invoke(PSLog.Format(
							CONN_LOG_CATEGORY, "Could not logout, disconnecting anyway"
						));
						goto case ConnectionState.Connected;
					}
					break;
			}
		}

		/// <summary>
		/// The first step arms a timer of the client's reconnection length. Later steps come from
		/// OnConnectionResume or OnConnectionLost, and succeed only if the state is back to Ready.
		/// </summary>
		private void NextQuickReconnectStep(Job job, bool firstStep) {
			ConnectionState state = this.GetConnectionState();
			if (state != ConnectionState.Ready) {
				if (firstStep) {
					this.WaitForSecondsAndExec(
						GameClient.Instance.GetReconnectionSeconds(),
						() => {
							// Aborts only if this same job is still running, so a timer left over
							// from an older job does nothing.
							if (this.currentJob != null && this.currentJob.Value.JobId == job.JobId) {
								GameClient.Instance.AbortReconnection();
							}
						});
				} else {
					ConnectionUI.NotifyConnectionLost();
					this.EndJob(false);
				}
			} else {
				ConnectionUI.JobFinished();
				this.EndJob(true);
			}
		}
#endregion

#region SFS Events

		private void OnSocketError(ServerCommand cmd) {
		}

		private void OnConnection(ServerCommand cmd) {
			IDictionary param = cmd.SmartFoxEvent.Params;
			// Success requires a "success" entry equal to true. A missing key counts as failure.
			if (param.Contains("success") && param["success"].Equals(true)) {
				if (this.currentJob.HasValue) {
					this.NextStep(this.currentJob.Value);
				} else {
					this.Retry();
				}
			} else {
				PSLog.W(CONN_LOG_CATEGORY).Invoke(PSLog.Format(
					CONN_LOG_CATEGORY, "SFS Connection error"
				));
				// Dropping the configuration makes the next Connect request a fresh one instead of
				// retrying the same server.
				this.currentConfiguration = null;
				if (this.currentJob.HasValue) {
					ConnectionUI.NotifyNetworkError();
					this.EndJob(false);
				} else {
					this.StartJob(JobType.OfflineDisconnect, (_) => ConnectionUI.NotifyNetworkError(), DisconnectionFlag.Silent.False);
				}
			}
		}

		/// <summary>
		/// A running job (for example a disconnect waiting on the socket) is advanced. Otherwise
		/// the loss is only reported, and no job is started.
		/// </summary>
		private void OnConnectionLost(ServerCommand cmd) {
			if (this.currentJob.HasValue) {
				this.NextStep(this.currentJob.Value);
			} else {
				ConnectionUI.NotifyConnectionLost();
			}
		}

		/// <summary>
		/// Starting the job ends any running job with false.
		/// </summary>
		private void OnConnectionRetry(ServerCommand cmd) {
			this.StartJob(JobType.QuickReconnect);
		}

		private void OnConnectionResume(ServerCommand cmd) {
			if (this.currentJob.HasValue) {
				this.NextStep(this.currentJob.Value);
			} else {
				PSLog.W(CONN_LOG_CATEGORY).Invoke(PSLog.Format(
					CONN_LOG_CATEGORY, "We got a ConnectionResume, but we didn't know we were in a quick reconnection!"
				));
			}
		}

		/// <summary>
		/// Reads "minDeviceGameVersion" from the login payload. A client whose GameVersion is lower
		/// is told to update and is disconnected without returning to the login scene.
		/// </summary>
		private void OnLogin(ServerCommand cmd) {
			ISFSObject responseParams = cmd.SmartFoxEvent.Params["data"] as ISFSObject;

			// Client out-of-date
			int minVersion = responseParams.GetInt("minDeviceGameVersion");
		    if (minVersion > GameClient.Instance.GameVersion) {
				ConnectionUI.NotifyOldVersion();
				ForceDisconnect(DisconnectionFlag.GoToLogin.False);
			    return;
		    }

			// Everything OK
			FacebookController.ClearDeepLinkData();
			// A login with no job running starts a Connect job, which picks up from the current
			// state.
			if (this.currentJob.HasValue) {
				this.NextStep(this.currentJob.Value);
			} else {
				this.Retry();
			}
		}

		private void OnLogout(ServerCommand cmd) {
			if (this.currentJob.HasValue) {
				this.NextStep(this.currentJob.Value);
			} else {
				ConnectionUI.NotifyConnectionLost();
			}
		}

		/// <summary>
		/// Disconnects first and reports the server error code only after the job ends, whatever
		/// its result.
		/// </summary>
		private void OnLoginError(ServerCommand cmd) {
			this.StartJob(JobType.Disconnect, _ => {
				short errorCode = (short)cmd.SmartFoxEvent.Params["errorCode"];
				string errorMessage = (string)cmd.SmartFoxEvent.Params["errorMessage"];
				PSLog.E(CONN_LOG_CATEGORY).Invoke(PSLog.Format(
					CONN_LOG_CATEGORY, "SFS Login error[{0}]: {1}", errorCode, errorMessage
				));
				ConnectionUI.NotifySFSLoginError(errorCode);
			});
		}

		/// <summary>
		/// If the client-ready request cannot be sent, the connection is torn down and the app
		/// returns to the login scene.
		/// </summary>
		private void OnUserVariablesInitialized(ServerCommand cmd) {
			if (!GameClient.Instance.RequestClientReady()) {
				PSLog.W(CONN_LOG_CATEGORY).Invoke(PSLog.Format(
					CONN_LOG_CATEGORY, "Could not send lobby.clientready!"
				));
				ForceDisconnect(DisconnectionFlag.GoToLogin.True);
			} else {
				PSLog.L(CONN_LOG_CATEGORY).Invoke(PSLog.Format(
					CONN_LOG_CATEGORY, "Sent client ready"
				));
			}
		}

		/// <summary>
		/// Resumes the running job. For a Connect job this reaches Ready and ends the job with
		/// true.
		/// </summary>
		private void OnRoomJoin(ServerCommand cmd) {
			if (this.currentJob.HasValue) {
				this.NextStep(this.currentJob.Value);
			}
		}

		/// <summary>
		/// The job is advanced here too. A Connect job still outside a room lands on
		/// WaitingRoomJoin, which does nothing.
		/// </summary>
		private void OnRoomJoinError(ServerCommand cmd) {
			if (this.currentJob.HasValue) {
				this.NextStep(this.currentJob.Value);
			}
		}

#endregion
	}
}
