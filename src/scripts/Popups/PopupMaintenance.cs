/*
 * Shows a non-closable maintenance notice whose Retry button runs the supplied callback and
 * closes, while Exit quits the app.
 */
using TaldaRio;

public class PopupMaintenance : Popup
{
	public void Init (System.Action retry)
	{
		Closable = false;
		Button retryButton = GetChildButton ("ButtonRetry");
		retryButton.OnTouched = delegate {
			retry ();
			Close ();
		};
		GetChildButton ("ButtonExit").OnTouched = delegate {
			GameController.AppExit ();
		};
	}
}
