/*
 * Shows one game in the more-games list. Init hides the name label and starts loading the logo for
 * the game; only a successful download shows the localized name and sets a touch handler that
 * opens the store page for storeId.
 */
using TaldaRio;
using TaldaRio.Extensions;
using TaldaRio.UI;

public class MoreGamesWidget : Button
{
    tk2dTextMesh labelName;
    GameRemoteSprite gameLogo;
    string gameName;
    string storeId;

    public void Init(string gameName, string storeId, tk2dBaseSprite parentRef)
    {
        this.labelName = this.GetChildLabel("LabelName");
        this.labelName.SetActive(false);
        this.gameLogo = this.GetChildWidget<GameRemoteSprite>("Logo");
        this.gameName = gameName;
        this.storeId = storeId;
        // Nothing becomes visible or touchable until this load reports back to OnLogoDownloaded.
        this.gameLogo.Load(gameName, GameRemoteSprite.SpriteType.MoreGames,
                (sucess) => OnLogoDownloaded(sucess));
    }

    private void OnLogoDownloaded(bool sucess)
    {
        if(sucess)
        {
            labelName.text = Locales.Instance.Get("PopupMoreGames." + this.gameName );
            labelName.SetActive(true);
            this.OnTouched= (b) => { TaldaRio.Utils.OpenAppStore(this.storeId);};
        }
    }
}
