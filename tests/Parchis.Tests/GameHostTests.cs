using System;
using Facebook.Unity;
using GameServer;
using TaldaRio;
using UnityEngine;
using UnityEngine.SceneManagement;

// Setup shared by the tests against the game server stand-in: a clean engine and sign-in stand-in, the stand-in
// started on loopback with the settings' game host pointing at it; all of it dropped after each test.
public abstract class GameHostTests : IDisposable
{
	protected readonly Server server = new Server();

	protected GameHostTests()
	{
		Engine.Reset();
		FacebookStandIn.Reset();
		// No user prefs from an earlier test's session
		typeof(UserConfigManager).GetProperty("UserConfig").SetValue(UserConfigManager.Instance, null);
		server.Start();
		ProjectSettings.GetInstance().GameSettings.DevGameHost = server.HttpUrl;
		ProjectSettings.ResetCache();
	}

	public virtual void Dispose()
	{
		Engine.Reset();
		server.Stop();
		ProjectSettings.ResetCache();
	}

	// "ana", a returning player past the lobby tutorial: her user name, password and token saved on the device
	protected void SaveReturningAna()
	{
		server.Data.Accounts["ana"] = "secret";
		server.Data.Tokens["tok-ana"] = "ana";
		server.UserPrefs["tok-ana"] = "{\"tutorial\":\"{\\\"step\\\":3}\"}";
		PlayerPrefs.SetString(TalsavikAuthentication.USERNAME_KEY, "ana");
		PlayerPrefs.SetString(TalsavikAuthentication.PASSWORD_KEY, "secret");
		PlayerPrefs.SetString(TalsavikAuthentication.TOKEN_KEY, "tok-ana");
	}

	protected static TalsavikConnection Connection { get { return GameController.Instance.Connection; } }

	// Connected, and the travel to the lobby that the room join started is over
	protected static bool Ready()
	{
		return Connection.IsConnectionReady() && !Connection.HasRunningJob() && !Traveler.IsTraveling;
	}

	// The entry scene, whose start opens the first connection
	protected static void LoadEntryScene()
	{
		SceneManager.LoadScene("EntryScene");
		Engine.Frames(2);
	}
}
