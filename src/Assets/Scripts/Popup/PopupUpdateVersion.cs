using TaldaRio;

/// <summary>
/// Popup for handling the Forced Update behaviour
/// </summary>
public class PopupUpdateVersion : Popup {

    /// <summary>
    /// Init
    /// </summary>
    public void Init() {
        // The user can't dismiss this popup; they must either quit or update.
        Closable = false;

        // exit-close game
        GetChildButton("ButtonExit").OnTouched = delegate(Button x) {
            UnityEngine.Application.Quit();
        };

        // open URL in store for the app
        GetChildButton("ButtonUpdate").OnTouched = delegate(Button x) {
            Utils.OpenAppPage();
        };
    }
}
