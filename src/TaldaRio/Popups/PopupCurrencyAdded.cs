namespace TaldaRio
{
	/// <summary>
	/// Tells the player that currency was added; a web view stays visible under it. Nothing in this build opens it.
	/// </summary>
	public class PopupCurrencyAdded : Popup
	{
	}
}
