using TaldaRio.Model.UserConfig;
using UnityEngine;

namespace TaldaRio
{
	/// <summary>
	/// Plays the game's sounds by name; this build plays no audio. The player's sound settings live in the user
	/// config ("audio") and are posted to the server when they change.
	/// </summary>
	public class AudioManager : PersistentSingleton<AudioManager, ReuseGameObject>
	{
		public void PlaySound(string sound, bool stopOthers = false)
		{
		}

		public bool IsSfxEnabled()
		{
			return Audio == null || Audio.Fx;
		}

		public bool IsMusicEnabled()
		{
			return Audio == null || Audio.Music;
		}

		public void SetSfxEnabled(bool enabled)
		{
			SetAudio(IsMusicEnabled(), enabled);
		}

		public void SetMusicEnabled(bool enabled)
		{
			SetAudio(enabled, IsSfxEnabled());
		}

		// The audio of the player's config (null until the server sent it)
		private static Audio Audio
		{
			get
			{
				UserConfig config = UserConfigManager.GetInstance().UserConfig;
				return config == null ? null : config.Audio;
			}
		}

		private static void SetAudio(bool music, bool fx)
		{
			UserConfigManager.GetInstance().UserConfig.SetAudio(music, fx);
			UserConfigApiRequests.PostUserPrefs(s => { }, e => Debug.LogWarning(":AudioManager: posting the audio settings failed - error: " + e));
		}
	}
}
