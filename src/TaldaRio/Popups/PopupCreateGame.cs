using UnityEngine;

namespace TaldaRio
{
	/// <summary>
	/// Creates a game: a button per game mode, and the friends to join, to follow to their server or to invite.
	/// </summary>
	public class PopupCreateGame : Popup
	{
		public GameObject ModeButtonPrefab;

		public GameObject FriendPrefab;

		protected override void OnAwake()
		{
			base.OnAwake();
			var modes = CurrentScene.FinalGameModes;
			for (int i = 0; i < modes.Length; i++)
			{
				int index = i;
				GameObject button = Instantiate(ModeButtonPrefab, GetChildTransform("Modes"));
				GetLabel(button, "LabelMode").text = Locales.Instance.Get(modes[i].Name);
				button.GetComponent<Button>().OnTouched = b =>
				{
					PlayerPrefs.SetInt("game.creategame.lastmode", index);
					gameClient.RequestPlayNow(modes[index].ServerKey, modes[index].ForcePairs ? 4 : 0, modes[index].ForcePairs);
				};
			}
			RefreshSocialUI();
		}

		// Fills the friend rows again from the player's friends
		public void RefreshSocialUI()
		{
			Transform rows = GetChildTransform("Friends");
			for (int i = rows.childCount - 1; i >= 0; i--)
			{
				DestroyImmediate(rows.GetChild(i).gameObject);
			}
			foreach (Friend friend in gameClient.Player.Friends)
			{
				Instantiate(FriendPrefab, rows).GetComponent<CreateGameFriendWidget>().Init(friend, defaultZ + 1);
			}
		}

		private static tk2dTextMesh GetLabel(GameObject parent, string name)
		{
			return parent.transform.Find(name).GetComponent<tk2dTextMesh>();
		}
	}
}
