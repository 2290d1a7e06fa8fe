using TaldaRio;

/// <summary>
/// Presents the new table mode (the pawns in the players' own colours) and lets the player keep it or go back to the classic one.
/// </summary>
public class ParchisPopupTableMode : Popup
{
	protected override void OnAwake()
	{
		base.OnAwake();
		GetChildButton("ButtonNewMode").OnTouched = b => Choose(true);
		GetChildButton("ButtonClassicMode").OnTouched = b => Choose(false);
	}

	private void Choose(bool newMode)
	{
		ParchisGameClient.UseNewMode = newMode;
		Close();
	}
}
