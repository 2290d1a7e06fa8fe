/*
 * Fills one player row of the end-of-round table: name, avatar, podium icon, total points and
 * points per round. Player keeps the row's PlayerPoints for callers, and SetNick lets the name
 * label be replaced after Init.
 */
using TaldaRio;
using System.Globalization;

public class EndRoundPlayerWidget: Node {
    public PlayerPoints Player { get; private set; }

    public void Init(PlayerPoints player, int numRound, int defaultZ, bool pairs, int position, bool hasPoints = true) {
        this.Player = player;
        this.defaultZ = defaultZ;
        // An empty nickname triggers a request for the player's basic data, while the label is
        // still set to the empty name.
        if (string.IsNullOrEmpty(player.Nickname)) {
            gameClient.RequestBasicVariables(player.TalsavikId, string.Empty);
        }

        GetChildLabel("LabelName").text = player.Nickname;
        GetChildGameObject("SpriteAvatar").GetComponent<AvatarRemoteSprite>().SetAvatarSprite(player.TalsavikId, AvatarRemoteSprite.AvatarType.Auto);


        tk2dSprite spriteIconPosition = GetChildSprite("SpriteIconPosition");

        // Only non-pairs games show an icon, and only for positions below 4. Positions 1 and 2 get
        // their own sprites, and any other value, including 0, gets the third.
        if (!pairs && position < 4) {
            spriteIconPosition.SetSprite(position == 1 ? "avatar_oro" : position == 2 ? "avatar_plata" : "avatar_bronce");

        } else {
            spriteIconPosition.gameObject.SetActive(false);
        }

        if (pairs || !hasPoints) {
            GetChildLabel("LabelTotalPointsValue").gameObject.SetActive(false);
            if (numRound > 0) {
                for (int i = 1; i <= 3; i++) {
                    GetChildLabel("LabelPointsRound" + i).gameObject.SetActive(false);
                }
            }
        } else {
            GetChildLabel("LabelTotalPointsValue").text = player.FinalPoints.ToString();

            if (numRound > 0 ) {
                // For example, numRound 2 with three scores fills labels 1 and 2, then writes
                // label 3 and hides it. A score missing from RoundPoints leaves that label's text
                // unchanged.
                for (int i = 0; i < 3; i++) {
                    if (player.RoundPoints.Length > i) {
                        GetChildLabel("LabelPointsRound" + (i + 1)).text = player.RoundPoints[i].ToString(CultureInfo.InvariantCulture);
                    }

                    if (numRound < (i + 1)) {
                        GetChildLabel("LabelPointsRound" + (i + 1)).gameObject.SetActive(false);
                    }
                }
            }
        }
    }

    public void SetNick(string nick) {
        GetChildLabel("LabelName").text = nick;
    }
	
}
