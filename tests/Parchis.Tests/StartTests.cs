using System.Net;
using System.Net.Sockets;
using TaldaRio;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

public class StartTests
{
	// A singleton that asks for both updates
	private class Ticker : Singleton<Ticker, SingletonFeaturesAllUpdates>
	{
		/// <summary>
		/// The calls are counted to compare with the frame count.
		/// </summary>
		public int Updates, LateUpdates;
		public override void HandleUpdate() { Updates++; }
		public override void HandleLateUpdate() { LateUpdates++; }
	}

	[Fact]
	public void TheStartBootsTheEntryViewRunsRegisteredHandlersEachFrameAndEndsWhenItsTimeIsUp()
	{
		Engine.Reset();
		// The start serves the game host's port: a free one, so that other runs on this machine do not clash
		var probe = new TcpListener(IPAddress.Loopback, 0);
		probe.Start();
		ProjectSettings.GetInstance().GameSettings.DevGameHost = "http://127.0.0.1:" + ((IPEndPoint)probe.LocalEndpoint).Port;
		probe.Stop();
		// The cache is cleared so the start reads the new host.
		ProjectSettings.ResetCache();
		var ticker = Ticker.Instance;
		// Main is static and non-public, so it is reached by reflection in the Player assembly.
		var main = System.Reflection.Assembly.Load("Player").GetType("Program")
			.GetMethod("Main", System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.NonPublic);
		var clock = System.Diagnostics.Stopwatch.StartNew();
		try
		{
			// Main returns 0 and the run lasts between one and six seconds.
			Assert.Equal(0, main.Invoke(null, new object[] { new[] { "1" } }));
			Assert.InRange(clock.Elapsed.TotalSeconds, 1, 6);
			var controller = GameController.Instance;
			Assert.NotNull(controller);
			Assert.True(Time.frameCount > 0);
			// Every frame called each handler exactly once.
			Assert.Equal(Time.frameCount, ticker.Updates);
			Assert.Equal(Time.frameCount, ticker.LateUpdates);

			// The entry view loaded again (the admin menu's restart) keeps the one GameController
			SceneManager.LoadScene("EntryScene");
			Engine.Frames(2);
			Assert.Same(controller, GameController.Instance);
			Assert.Single(Object.FindObjectsOfType<GameController>());
		}
		finally
		{
			// Both registrations are removed so the ticker does not run in later tests.
			GameController.UnregisterUpdateCallback(ticker);
			GameController.UnregisterUpdateCallback(ticker, true);
			ProjectSettings.ResetCache();
		}
	}
}
