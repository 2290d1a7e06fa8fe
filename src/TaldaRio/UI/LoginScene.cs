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
	}
}
