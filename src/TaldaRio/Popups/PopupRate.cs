using UnityEngine;

namespace TaldaRio
{
	/// <summary>
	/// Asks the player to rate the game, once per game version: Rate opens the game's store page.
	/// </summary>
	public class PopupRate : Popup
	{
		protected override void OnAwake()
		{
			base.OnAwake();
			PlayerPrefs.SetInt("popupRateShowed", gameClient.GameVersion);
			GetChildButton("ButtonRate").OnTouched = b =>
			{
				Utils.OpenAppPage();
				Close();
			};
			GetChildButton("ButtonLater").OnTouched = b => Close();
		}
	}
}
