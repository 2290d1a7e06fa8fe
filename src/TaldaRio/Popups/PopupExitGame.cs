namespace TaldaRio
{
	/// <summary>
	/// Asks before leaving the game table (a game under way is lost); accepting leaves the room.
	/// </summary>
	public class PopupExitGame : Popup
	{
		protected override void OnAwake()
		{
			base.OnAwake();
			GetChildButton("ButtonAccept").OnTouched = b =>
			{
				gameClient.RequestExitRoom(false);
				Close();
			};
			GetChildButton("ButtonCancel").OnTouched = b => Close();
		}

		public void Init(bool gameStopped)
		{
			GetChildLabel("LabelText").text = Locales.Instance.Get(gameStopped ? "PopupExitGame.Stopped" : "PopupExitGame.Playing");
		}
	}
}
