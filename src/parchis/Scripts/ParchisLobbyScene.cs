using System.Collections;
using TaldaRio;
using UnityEngine;

/// <summary>
/// The lobby of the Parchis game: its create-game button opens the create-game popup, its menu button the options
/// menu; a player who has not been
/// through a section of the lobby tutorial gets it.
/// </summary>
public class ParchisLobbyScene : BaseLobbyScene
{
	// The lobby objects that each section of the tutorial shows, in order
	public GameObject[] TutorialTopBar;
	public GameObject[] TutorialMiddleButtons;
	public GameObject[] TutorialBottomButtons;

	protected override void OnAwake()
	{
		base.OnAwake();
		GetChildButton("ButtonCreateGame").OnTouched = b => OpenPopup<PopupCreateGame>();
		GetChildButton("ButtonMenu").OnTouched = b => OpenPopup<PopupMenuOptions>();
	}

	protected override void OnStart()
	{
		base.OnStart();
		StartCoroutine(OpenLobbyTutorial());
	}

	private IEnumerator OpenLobbyTutorial()
	{
		while (UserConfigManager.Instance.UserConfig == null)
		{
			yield return null;
		}
		OpenLobbyTutorial(PopupLobbyTutorial.InfoType.TopBar);
	}

	// The first section from this one on whose step (1, 2, 3) the player's config has not reached; the next when it closes
	private void OpenLobbyTutorial(PopupLobbyTutorial.InfoType first)
	{
		GameObject[][] sections = { TutorialTopBar, TutorialMiddleButtons, TutorialBottomButtons };
		for (int i = (int)first; i < sections.Length; i++)
		{
			if (UserConfigManager.Instance.UserConfig.Tutorial.Step <= i && sections[i] != null && sections[i].Length > 0)
			{
				GameObject[] objects = sections[i];
				PopupLobbyTutorial.InfoType type = (PopupLobbyTutorial.InfoType)i;
				OpenPopup<PopupLobbyTutorial>(p =>
				{
					p.Init(objects, type);
					p.OnPreDestroy += _ =>
					{
						if (this && CurrentScene == this)
						{
							OpenLobbyTutorial(type + 1);
						}
					};
				});
				return;
			}
		}
	}
}
