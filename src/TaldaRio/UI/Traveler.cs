using System;
using TaldaRio.Events;
using UnityEngine.SceneManagement;

namespace TaldaRio
{
	/// <summary>
	/// Moves the game from scene to scene, one travel at a time; input is blocked until the next scene is up.
	/// </summary>
	public static class Traveler
	{
		public class TravelConfig
		{
			public readonly string SceneName;

			public readonly bool Forced;

			public readonly Action OnArrived;

			public TravelConfig(string sceneName) : this(sceneName, false, null)
			{
			}

			TravelConfig(string sceneName, bool forced, Action onArrived)
			{
				SceneName = sceneName;
				Forced = forced;
				OnArrived = onArrived;
			}

			// A travel that goes even while another is on its way; onArrived runs once the scene is up
			public static TravelConfig Force(string sceneName, Action onArrived)
			{
				return new TravelConfig(sceneName, true, onArrived);
			}
		}

		private static Action onArrived;

		public static bool IsTraveling { get; private set; }

		public static void TravelToScene(TravelConfig config)
		{
			if (IsTraveling && !config.Forced)
			{
				return;
			}
			IsTraveling = true;
			onArrived = config.OnArrived;
			WidgetContainer.InputBlocked = true;
			GameController.TravelStarted(SceneManager.GetActiveScene().name, config.SceneName);
			SceneManager.LoadScene(config.SceneName);
		}

		// Stops waiting for the travel under way: input goes to the current scene again
		public static void Interrrupt()
		{
			IsTraveling = false;
			onArrived = null;
			WidgetContainer.InputBlocked = false;
		}

		// The next scene has awoken
		internal static void Arrived()
		{
			IsTraveling = false;
			WidgetContainer.InputBlocked = false;
			GlobalEventManager.TriggerEvent(new AppLifeCycleTravelCompletedEvent(SceneManager.GetActiveScene().name));
			Action arrived = onArrived;
			onArrived = null;
			if (arrived != null)
			{
				arrived();
			}
		}
	}
}
