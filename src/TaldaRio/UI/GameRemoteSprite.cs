using System;

namespace TaldaRio
{
	/// <summary>
	/// An icon of a game, from the game's icons on the CDN.
	/// </summary>
	public class GameRemoteSprite : RemoteSprite
	{
		public enum SpriteType
		{
			MoreGames
		}

		public void Load(string game, SpriteType type, Action<bool> onLoaded)
		{
			SetSprite(ProjectSettings.GetCDNIconUrl(game, type.ToString()), onLoaded);
		}
	}
}
