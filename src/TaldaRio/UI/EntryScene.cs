namespace TaldaRio
{
	/// <summary>
	/// The scene of the entry view, where the game starts.
	/// </summary>
	public class EntryScene : Scene
	{
		public override SceneType GetSceneType()
		{
			return SceneType.Entry;
		}

		// The first connection starts with the game
		protected override void OnStart()
		{
			base.OnStart();
			GameController.Instance.Connection.Retry(TalsavikConnection.LoginType.TalsaVik);
		}

		// Once connected, the player goes on to the lobby
		protected override void OnLobbyJoin()
		{
			base.OnLobbyJoin();
			TravelToScene(ProjectSettings.GetInstance().SceneSettings.LobbySceneName);
		}
	}
}
