namespace TaldaRio
{
	/// <summary>
	/// The game's settings popup, opened from the options menu.
	/// </summary>
	public class PopupConfiguration : Popup
	{
		public void Init()
		{
			GetChildButton("ButtonClose").OnTouched = delegate { Close(); };
		}
	}
}
