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
	}
}
