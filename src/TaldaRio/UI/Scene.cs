using System;

namespace TaldaRio
{
	[Flags]
	public enum SceneType
	{
		None = 0,
		Login = 1,
		Lobby = 2,
		Game = 4,
		Entry = 8
	}

	/// <summary>
	/// The container at the root of a loaded scene: the current scene until it is destroyed, the bottom of the input stack.
	/// </summary>
	public class Scene : WidgetContainer
	{
		public bool IsLogin
		{
			get { return GetSceneType() == SceneType.Login; }
		}

		public bool IsEntry
		{
			get { return GetSceneType() == SceneType.Entry; }
		}

		public virtual SceneType GetSceneType()
		{
			return SceneType.None;
		}

		protected override void OnAwake()
		{
			base.OnAwake();
			CurrentScene = this;
			openWidgetContainers.Insert(0, this);
			Traveler.Arrived();
		}

		protected override void OnDie()
		{
			openWidgetContainers.Remove(this);
			if (CurrentScene == this)
			{
				CurrentScene = null;
			}
			base.OnDie();
		}

		public void TravelToScene(string sceneName)
		{
			Traveler.TravelToScene(new Traveler.TravelConfig(sceneName));
		}
	}
}
