using TaldaRio;

/// <summary>
/// The lobby of the Parchis game: its create-game button opens the create-game popup.
/// </summary>
public class ParchisLobbyScene : BaseLobbyScene
{
	protected override void OnAwake()
	{
		base.OnAwake();
		GetChildButton("ButtonCreateGame").OnTouched = b => OpenPopup<PopupCreateGame>();
	}
}
