namespace TaldaRio
{
	/// <summary>
	/// The scene where the player logs in, by email or phone, Facebook or Google; connection errors are shown here.
	/// </summary>
	public class LoginScene : Scene
	{
		public override SceneType GetSceneType()
		{
			return SceneType.Login;
		}

		protected override void OnAwake()
		{
			base.OnAwake();
			GetChildButton("ButtonEmail").OnTouched = b => OpenPopup<PopupLogin>();
			GetChildButton("ButtonFacebook").OnTouched = b => GameController.Instance.Connection.Retry(TalsavikConnection.LoginType.Facebook);
			GetChildButton("ButtonGooglePlus").OnTouched = b => GameController.Instance.Connection.Retry(TalsavikConnection.LoginType.GooglePlus);
		}

		// Once connected, the player goes on to the lobby
		protected override void OnLobbyJoin()
		{
			base.OnLobbyJoin();
			TravelToScene(ProjectSettings.GetInstance().SceneSettings.LobbySceneName);
		}
	}
}
