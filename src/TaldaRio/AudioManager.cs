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
	}
}
