using System;
using Facebook.Unity;
using GameServer;
using Sfs2X.Entities.Data;
using TaldaRio;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

// Setup shared by the tests against the game server stand-in: a clean engine and sign-in stand-in, the stand-in
// started on loopback with the settings' game host pointing at it; all of it dropped after each test.
public abstract class GameHostTests : IDisposable
{
	/// <summary>
	/// xUnit builds a new instance per test, so each test gets a fresh server.
	/// </summary>
	protected readonly Server server = new Server();

	protected GameHostTests()
	{
		Engine.Reset();
		FacebookStandIn.Reset();
		// No user prefs from an earlier test's session
		typeof(UserConfigManager).GetProperty("UserConfig").SetValue(UserConfigManager.Instance, null);
		server.Start();
		// The settings are shared, so the host is set on every start and the settings cache is
		// reset so it is read again.
		ProjectSettings.GetInstance().GameSettings.DevGameHost = server.HttpUrl;
		ProjectSettings.ResetCache();
	}

	public virtual void Dispose()
	{
		// The engine is reset before the server stops, so no scene keeps using the closing
		// connection.
		Engine.Reset();
		server.Stop();
		ProjectSettings.ResetCache();
	}

	// "ana", a returning player past the lobby tutorial: her user name, password and token saved on the device
	protected void SaveReturningAna()
	{
		server.Data.Accounts["ana"] = "secret";
		server.Data.Tokens["tok-ana"] = "ana";
		// Nested JSON as the client stores it; tutorial step 3 puts her past the lobby tutorial.
		server.UserPrefs["tok-ana"] = "{\"tutorial\":\"{\\\"step\\\":3}\"}";
		PlayerPrefs.SetString(TalsavikAuthentication.USERNAME_KEY, "ana");
		PlayerPrefs.SetString(TalsavikAuthentication.PASSWORD_KEY, "secret");
		PlayerPrefs.SetString(TalsavikAuthentication.TOKEN_KEY, "tok-ana");
	}

	protected static TalsavikConnection Connection { get { return GameController.Instance.Connection; } }

	// Connected, and the travel to the lobby that the room join started is over
	protected static bool Ready()
	{
		// Both the connection job and the travel must be over, not just the connection.
		return Connection.IsConnectionReady() && !Connection.HasRunningJob() && !Traveler.IsTraveling;
	}

	// The entry scene, whose start opens the first connection
	protected static void LoadEntryScene()
	{
		SceneManager.LoadScene("EntryScene");
		// Two frames let the scene load and its start run.
		Engine.Frames(2);
	}

	// The start: connected, in the lobby room and the lobby scene, the player's prefs loaded
	protected static TaldaRio.Scene StartInLobby()
	{
		LoadEntryScene();
		Assert.True(Engine.RunUntil(() => Ready() && GameController.GetCurrentScene() is BaseLobbyScene && UserConfigManager.Instance.UserConfig != null));
		Engine.Frames(2);
		return GameController.GetCurrentScene();
	}

	// "ana", saved on the device, reaches the lobby; the server then puts her in the game room "game1" with these
	// settings, and the join travels to the game scene
	protected SfsUser JoinGameRoomFromLobby(SFSObject vars)
	{
		server.Data.Accounts["ana"] = "secret";
		PlayerPrefs.SetString(TalsavikAuthentication.USERNAME_KEY, "ana");
		PlayerPrefs.SetString(TalsavikAuthentication.PASSWORD_KEY, "secret");
		LoadEntryScene();
		Assert.True(Engine.RunUntil(() => GameController.GetCurrentScene() is BaseLobbyScene));
		// Ana is the only user logged in, so she is the first.
		SfsUser user = server.Users[0];
		server.JoinGameRoom(user, "game1", vars);
		Assert.True(Engine.RunUntil(() => GameController.GetCurrentScene() is GameScene));
		Engine.Frame();
		return user;
	}
}
