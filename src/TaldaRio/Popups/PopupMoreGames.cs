using System.Collections;
using TaldaRio.Extensions;
using UnityEngine;

namespace TaldaRio
{
	/// <summary>
	/// The maker's other games (the game host's otherGames answer), one MoreGamesWidget tile each.
	/// </summary>
	public class PopupMoreGames : Popup
	{
		public GameObject MoreGamesWidget;

		// Distance between two tiles
		private const float TILE_WIDTH = 220f;

		public void Init(ArrayList games)
		{
			GetChildButton("ButtonClose").OnTouched = delegate { Close(); };
			Transform content = GetChildTransform("Content");
			tk2dBaseSprite background = GetChildSprite("SpriteBackground");
			for (int i = 0; i < games.Count; i++)
			{
				// Each game must be a Hashtable. A missing "name" or "storeId" becomes an empty
				// string.
				Hashtable game = (Hashtable)games[i];
				GameObject tile = Instantiate(MoreGamesWidget, content);
				// Tiles run left to right, TILE_WIDTH apart: the third tile sits at x 440.
				tile.transform.localPosition = new Vector3(i * TILE_WIDTH, 0f, 0f);
				tile.GetComponent<MoreGamesWidget>().Init(game.GetString("name", string.Empty), game.GetString("storeId", string.Empty), background);
			}
		}
	}
}
