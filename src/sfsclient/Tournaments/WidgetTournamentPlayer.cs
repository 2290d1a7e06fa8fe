/*
 * Fills one row of the tournament winners popup. Init shows a player's avatar, nickname and
 * result. InitNotPresented shows a localized placeholder text as a non-winner. Both write the
 * winner mark and result label through SetPlayerInfo.
 */
using TaldaRio.Extensions;
using UnityEngine;

namespace TaldaRio.Tournaments {
  public class WidgetTournamentPlayer : Node {

    public void Init(TournamentPlayer player) {
      var avatar = GetChildGameObject("AvatarPlayer").GetComponent<AvatarRemoteSprite>();
      if (avatar != null) {
        // Shrinks the loaded avatar to 89 % once the request finishes, whether it succeeded or
        // not, as long as a renderer exists.
        avatar.SetAvatarSprite(player.IdUser, AvatarRemoteSprite.AvatarType.Auto, success => {
          if (avatar.RemoteRenderer) {
            avatar.RemoteRenderer.transform.localScale *= 0.89f;
          }
        });

        // Runs only when the AvatarPlayer child carries an AvatarRemoteSprite, so without it the
        // row keeps its previous texts.
        SetPlayerInfo (player.Winner, player.Nickname);
      }
    }

    public void InitNotPresented() {
      var title = Singleton<Locales, SingletonNoFeatures>.Instance.Get("PopupTournamentWinners.NotPresented");

      SetPlayerInfo (false, title);
    }

    private void SetPlayerInfo(bool winner, string nickname) {
      GetChildSprite ("SpriteWinnerPlayer").SetActive(winner);
      GetChildLabel("LabelNicknamePlayer").text = nickname;
      var labelResultPlayer = GetChildLabel("LabelResultPlayer");
      labelResultPlayer.text = Singleton<Locales, SingletonNoFeatures>.Instance.Get(
        winner ? "PopupTournamentWinners.Winner" : "PopupTournamentWinners.Loser");
      // Winners get a blue result label and everyone else a dark grey one.
      labelResultPlayer.color = winner
        ? new Color(66f / 255, 136f / 255, 189f / 255)
        : new Color(68f / 255, 68f / 255, 68f / 255);
    }
  }
}
