namespace TaldaRio
{
	/// <summary>
	/// The scene where the player logs in; connection errors are shown here.
	/// </summary>
	public class LoginScene : Scene
	{
		public override SceneType GetSceneType()
		{
			return SceneType.Login;
		}

		// Once connected, the player goes on to the lobby
		protected override void OnLobbyJoin()
		{
			base.OnLobbyJoin();
			TravelToScene(ProjectSettings.GetInstance().SceneSettings.LobbySceneName);
		}
	}
}
