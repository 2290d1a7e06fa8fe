namespace TaldaRio
{
	/// <summary>
	/// A seat's box at the table: the player's nickname and avatar, and whether it is the player's turn.
	/// </summary>
	public class WidgetPlayerBox : Node
	{
		public UserVariables UserVars { get; private set; }

		public WidgetPlayerBox()
		{
			UserVars = new UserVariables(0);
		}

		public void SetUser(UserVariables user)
		{
			UserVars = user;
			GetChildLabel("LabelNick").text = user.NickName ?? string.Empty;
			GetChildWidget<WidgetUserCircleAvatar>("Avatar").Init(user.TalsavikId);
		}

		public void SetTurn(bool turn)
		{
			GetChildGameObject("TurnMark").SetActive(turn);
		}
	}
}
