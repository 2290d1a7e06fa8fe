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
	}
}
