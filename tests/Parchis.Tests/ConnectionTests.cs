/*
 * Drives the client's connection flow against the server held by the base fixture. Each test loads
 * the entry scene and runs frames until the client is ready. It then changes the server's data (a
 * ban, a version floor, maintenance, a dropped user, a second server) and checks which popup,
 * scene or server user follows. Engine.RunUntil advances the asynchronous work, and its result is
 * asserted each time so a wait that never ends fails the test. The migration test adds a second
 * server, which Dispose stops after the base teardown.
 */
using System;
using Facebook.Unity;
using GameServer;
using TaldaRio;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

public class ConnectionTests : GameHostTests
{
	/// <summary>
	/// Second server, created only by the migration test; it stays null in the others, so Dispose
	/// checks it before stopping.
	/// </summary>
	private Server other;

	// The game host on a stand-in with the account "ana" saved on the device; the entry scene starts the connection.
	public ConnectionTests()
	{
		server.UseLobbyZone();
		server.Data.Accounts["ana"] = "secret";
		// Read back by the first test through GetGlobalInt with a default of 0, so a fetch that
		// never happened would fail the check against 7.
		server.Data.GlobalProperties["game.cache.version"] = 7;
		// Both keys are saved before LoadEntryScene runs, because the entry scene logs in with the
		// account found on the device.
		PlayerPrefs.SetString(TalsavikAuthentication.USERNAME_KEY, "ana");
		PlayerPrefs.SetString(TalsavikAuthentication.PASSWORD_KEY, "secret");
	}

	public override void Dispose()
	{
		base.Dispose();
		if (other != null)
			other.Stop();
	}

	/// <summary>
	/// Finds an open popup by type; it returns null when none is found, which the tests use to
	/// check that a popup has closed.
	/// </summary>
	private static T Open<T>() where T : Popup
	{
		return UnityEngine.Object.FindObjectOfType<T>();
	}

	/// <summary>
	/// The wait needs two things: the requested name as Unity's active scene, and a non-null
	/// current scene from GameController.
	/// </summary>
	private static void TravelTo(string scene)
	{
		GameController.GetCurrentScene().TravelToScene(scene);
		Assert.True(Engine.RunUntil(() => SceneManager.GetActiveScene().name == scene && GameController.GetCurrentScene() != null));
	}

	[Fact]
	public void StartConnectsTheSavedAccountToTheLobbyBehindALoadingPopup()
	{
		// The saved password goes in the login's body: no login URL (which the host's logs keep) reaches the host
		int urlLogins = 0;
		// Counts any login sent as a GET with the game and environment in the path and answers
		// 404; the final assertion expects none.
		server.Route("GET", "/api/platform/login/{game}/{env}", r => { urlLogins++; return new HttpResponse(404, ""); });
		LoadEntryScene();
		// Checked straight after LoadEntryScene, before RunUntil has advanced the connection.
		Assert.NotNull(Open<PopupLoading>());

		Assert.True(Engine.RunUntil(Ready));
		// One extra frame is run after Ready before the loading popup is expected to be gone.
		Engine.Frame();
		Assert.Null(Open<PopupLoading>());
		Assert.Equal(7, GameController.GetGlobalInt("game.cache.version", 0));
		Assert.Equal(Server.LOBBY_ROOM, server.GetUser("ana").Room.Name);
		// Exactly one token exists on the server, and it is the one the client holds.
		Assert.Equal(server.Data.Tokens.Keys, new[] { GameClient.Instance.TalsavikToken });
		Assert.Equal(0, urlLogins);
	}

	[Fact]
	public void RefusalsShowTheLoginErrorTheUpdatePopupOrTheMaintenancePopup()
	{
		server.Data.Banned.Add("ana");
		LoadEntryScene();
		// A banned account lands on LoginScene with an error popup whose text is the localized
		// LoginScene.Banned string.
		Assert.True(Engine.RunUntil(() => GameController.GetCurrentScene() is LoginScene && Open<PopupError>() != null));
		Assert.Equal(Locales.Instance.Get("LoginScene.Banned"), Open<PopupError>().GetChildLabel("LabelText").text);
		server.Data.Banned.Clear();

		// A server minimum one above the client's version must bring up the update popup; the wait
		// also needs no running connection job, so the client is checked once it has stopped
		// trying.
		server.Data.MinDeviceGameVersion = GameClient.Instance.GameVersion + 1;
		Connection.Retry();
		Assert.True(Engine.RunUntil(() => Open<PopupUpdateVersion>() != null && !Connection.HasRunningJob()));
		Assert.False(GameClient.Instance.IsConnected);
		server.Data.MinDeviceGameVersion = 0;

		// The maintenance flag is cleared before the Retry tap, so that the retry started from the
		// popup can reach Ready.
		server.Data.Maintenance = true;
		Connection.Retry();
		Assert.True(Engine.RunUntil(() => Open<PopupMaintenance>() != null));
		server.Data.Maintenance = false;
		Open<PopupMaintenance>().GetChildButton("ButtonRetry").OnTouched(null);
		Assert.True(Engine.RunUntil(Ready));
	}

	[Fact]
	public void ALostConnectionOffersReconnectOrExitToTheLogin()
	{
		LoadEntryScene();
		Assert.True(Engine.RunUntil(Ready));
		TravelTo("TestScene");

		// Dropping the user on the server while in TestScene brings up a generic popup; Accept
		// reconnects, and the wait also needs the user back on the server.
		server.Disconnect(server.GetUser("ana"));
		Assert.True(Engine.RunUntil(() => Open<PopupGeneric>() != null));
		Open<PopupGeneric>().buttonAccept.OnTouched(null);
		Assert.True(Engine.RunUntil(() => Ready() && server.GetUser("ana") != null));

		server.Disconnect(server.GetUser("ana"));
		Assert.True(Engine.RunUntil(() => Open<PopupGeneric>() != null));
		// Cancel instead goes to LoginScene, leaves the client disconnected and removes the saved
		// token key.
		Open<PopupGeneric>().buttonCancel.OnTouched(null);
		Assert.True(Engine.RunUntil(() => GameController.GetCurrentScene() is LoginScene && !Connection.HasRunningJob()));
		Assert.False(GameClient.Instance.IsConnected);
		Assert.False(PlayerPrefs.HasKey(TalsavikAuthentication.TOKEN_KEY));
	}

	[Fact]
	public void MigrateHostMovesToTheOtherServerAndForceDisconnectGoesToTheLogin()
	{
		// The second server is given the first one's Data, and both are listed in SfsServers by
		// their ports.
		other = new Server();
		other.Data = server.Data;
		other.UseLobbyZone();
		other.Start();
		server.Data.SfsServers.Add("127.0.0.1:" + server.SfsPort);
		server.Data.SfsServers.Add("127.0.0.1:" + other.SfsPort);
		LoadEntryScene();
		Assert.True(Engine.RunUntil(Ready));
		Assert.NotNull(server.GetUser("ana"));

		bool? migrated = null;
		// The callback stores the result; the wait needs both the callback and Ready, and
		// afterwards the user must exist only on the second server.
		Connection.MigrateHost(new HostItem { Host = "127.0.0.1", Port = other.SfsPort }, ok => migrated = ok);
		Assert.True(Engine.RunUntil(() => migrated.HasValue && Ready()));
		Assert.True(migrated.Value);
		Assert.NotNull(other.GetUser("ana"));
		Assert.Null(server.GetUser("ana"));

		// With GoToLogin set, the client ends on LoginScene, disconnected, with no job running.
		Connection.ForceDisconnect(DisconnectionFlag.GoToLogin.True);
		Assert.True(Engine.RunUntil(() => GameController.GetCurrentScene() is LoginScene && !Connection.HasRunningJob()));
		Assert.False(GameClient.Instance.IsConnected);
	}

	[Fact]
	public void FacebookLoginGetsCredentialsForItsTokenReportsACancelAndLinksTheAccount()
	{
		// The dev app id is set and the cached settings reset, so the next read of the settings
		// sees it.
		ProjectSettings.GetInstance().FacebookSettings.DevAppId = "4242";
		ProjectSettings.ResetCache();
		LoadEntryScene();
		Assert.True(Engine.RunUntil(Ready));
		TravelTo("TestScene");

		TalsavikCredentials.Error? error = null;
		// With no Facebook account set up yet, the login is expected to fail with Cancelled, and
		// the token callback is left empty.
		FacebookAuthentication.WithLoggedInAccount(token => { }, e => error = e);
		Assert.True(Engine.RunUntil(() => error.HasValue));
		Assert.Equal(TalsavikCredentials.ErrorCode.Cancelled, error.Value.ErrorCode);

		// Linking: the Facebook account is new to the game host, the session is ana's.
		FacebookStandIn.SetUpAccount("10", "fb-ana", DateTime.UtcNow.AddDays(60));
		// Matching switches the login type to Facebook and records the Facebook token against the
		// session's account on the server.
		Connection.MatchFacebookAccount();
		Assert.True(Engine.RunUntil(() => Connection.CurrentLoginType == TalsavikConnection.LoginType.Facebook && Ready()));
		Assert.Equal("ana", server.Data.FacebookTokens["fb-ana"]);
		Assert.NotNull(server.GetUser("ana"));
		// Init of the SDK already initialized completes at once
		bool initialized = false;
		// initialized is checked with no frame run in between, so the callback has to run inside
		// Init itself.
		GameController.Instance.FBController.Init(() => initialized = true, "4242");
		Assert.True(initialized);

		// Switching to another login type while connected reconnects under that account.
		server.Data.Accounts["bea"] = "pw";
		PlayerPrefs.SetString(TalsavikAuthentication.USERNAME_KEY, "bea");
		PlayerPrefs.SetString(TalsavikAuthentication.PASSWORD_KEY, "pw");
		// Retry with an explicit login type reconnects with the credentials now saved, and the
		// previous account must leave the server.
		Connection.Retry(TalsavikConnection.LoginType.TalsaVik);
		Assert.True(Engine.RunUntil(() => Ready() && server.GetUser("bea") != null));
		Assert.Null(server.GetUser("ana"));

		// With the game host out of reach, the credentials request fails again after a token refresh: the caller hears it
		ProjectSettings.GetInstance().GameSettings.DevGameHost = "http://127.0.0.1:1";
		ProjectSettings.ResetCache();
		error = null;
		// error is reset first, so the wait sees only this request's failure; the current access
		// token comes from the account set up above.
		FacebookAuthentication.RequestCredentials(AccessToken.CurrentAccessToken, c => { }, e => error = e);
		Assert.True(Engine.RunUntil(() => error.HasValue));
		Assert.Equal(TalsavikCredentials.ErrorCode.HTTPError, error.Value.ErrorCode);
	}
}
