namespace TaldaRio
{
	/// <summary>
	/// Opens a popup over the current scene.
	/// </summary>
	public static class PopupFactotry<T> where T : Popup
	{
		public static T Show()
		{
			return Node.CurrentScene.OpenPopup<T>();
		}
	}
}
