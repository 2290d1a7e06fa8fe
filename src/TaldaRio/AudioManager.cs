namespace TaldaRio
{
	/// <summary>
	/// Plays the game's sounds by name; this build plays no audio.
	/// </summary>
	public class AudioManager : PersistentSingleton<AudioManager, ReuseGameObject>
	{
		public void PlaySound(string sound, bool stopOthers = false)
		{
		}

		// Sound effects are on unless the user config turns them off
		public bool IsSfxEnabled()
		{
			var config = UserConfigManager.Instance.UserConfig;
			return config == null || config.Audio.Fx;
		}
	}
}
