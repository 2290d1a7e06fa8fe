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

			public TravelConfig(string sceneName)
			{
				SceneName = sceneName;
			}
		}

		public static bool IsTraveling { get; private set; }

		public static void TravelToScene(TravelConfig config)
		{
			if (IsTraveling)
			{
				return;
			}
			IsTraveling = true;
			WidgetContainer.InputBlocked = true;
			SceneManager.LoadScene(config.SceneName);
		}

		// The next scene has awoken
		internal static void Arrived()
		{
			IsTraveling = false;
			WidgetContainer.InputBlocked = false;
		}
	}
}
