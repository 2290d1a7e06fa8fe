using System.Collections.Generic;
using TaldaRio;
using TaldaRio.UI.UITypes;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

public class StartTests
{
	private class CountingHandler : IUpdateHandler
	{
		public int Order;
		public List<string> Log;
		public System.Action OnUpdate;

		public bool CanUpdate() { return true; }
		public int GetUpdateOrder() { return Order; }
		public void HandleUpdate() { Log.Add("update " + Order); if (OnUpdate != null) OnUpdate(); }
		public void HandleLateUpdate() { Log.Add("late " + Order); }
	}

	[Fact]
	public void TheStartBootsTheEntryViewRunsRegisteredHandlersEachFrameAndEndsWhenItsTimeIsUp()
	{
		Engine.Reset();
		var log = new List<string>();
		var counted = new CountingHandler { Order = 0, Log = log };
		GameController.RegisterUpdateCallback(counted, false);
		var main = System.Reflection.Assembly.Load("Player").GetType("Program")
			.GetMethod("Main", System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.NonPublic);
		var clock = System.Diagnostics.Stopwatch.StartNew();
		Assert.Equal(0, main.Invoke(null, new object[] { new[] { "1" } }));
		Assert.InRange(clock.Elapsed.TotalSeconds, 1, 6);
		GameController.UnregisterUpdateCallback(counted);
		var controller = GameController.Instance;
		Assert.NotNull(controller);
		Assert.Same(controller, PersistentSingleton<GameController>.Instance);
		Assert.True(Time.frameCount > 1);
		Assert.Equal(Time.frameCount, log.Count);

		log.Clear();
		var late = new CountingHandler { Order = 5, Log = log };
		var first = new CountingHandler { Order = 1, Log = log };
		var removed = new CountingHandler { Order = 9, Log = log };
		late.OnUpdate = () => GameController.UnregisterUpdateCallback(removed);
		GameController.RegisterUpdateCallback(late, false);
		GameController.RegisterUpdateCallback(removed, false);
		GameController.RegisterUpdateCallback(first, false);
		GameController.RegisterUpdateCallback(late, true);
		Engine.Frames(2);
		GameController.UnregisterUpdateCallback(late);
		GameController.UnregisterUpdateCallback(first);
		GameController.UnregisterUpdateCallback(late, true);
		Engine.Frame();
		Assert.Equal(new[] { "update 1", "update 5", "late 5", "update 1", "update 5", "late 5" }, log);

		SceneManager.LoadScene("EntryScene");
		Engine.Frames(2);
		Assert.Same(controller, GameController.Instance);
		Assert.Single(Object.FindObjectsOfType<GameController>());
	}
}
