/*
 * Draws one player's row in the ranking: rank sprite, up or down arrow, name, level, points and
 * avatar. Init finds the child widgets by path and draws the row straight away. After that,
 * UpdateData calls UpdateWidget with each new ranking. The arrow and rank sprite change only on
 * the first draw or when the new rank differs from the player's stored Position; text and avatar
 * refresh on every call.
 */
using UnityEngine;
using TaldaRio;

public class MiniGameRankingBand : MonoBehaviour {

    public MiniGameRanking.RankingPlayer Player;

    private tk2dSprite spriteArrow;
    private tk2dSprite spriteRank;
    private tk2dTextMesh labelPoints;
    private Avatar avatar;
    private tk2dTextMesh labelUserName;
    private tk2dTextMesh labelLevel;
    private int rank;

    /// <summary>
    /// Forces the arrow and rank sprites to be set on the first draw, then cleared after the labels
    /// are filled.
    /// </summary>
    private bool init;



    public void Init (MiniGameRanking.RankingPlayer player, int r){
        init = true;

        spriteArrow = transform.Find ("SpriteArrow").GetComponent<tk2dSprite>();
        spriteRank = transform.Find ("SpriteRank").GetComponent<tk2dSprite>();
        labelPoints = transform.Find ("LabelPoints").GetComponent<tk2dTextMesh>();
        avatar = transform.Find ("Avatar").GetComponent<Avatar>();
        labelUserName = transform.Find ("LabelUserName").GetComponent<tk2dTextMesh>();
        labelLevel = transform.Find ("SpriteLevel/LabelLevel").GetComponent<tk2dTextMesh>();

        rank = r;
        // A band created at rank 0 starts with an up arrow, every other band with a down arrow.
        UpdateWidget (player, rank, (rank == 0 ? true : false));
    }

    public void UpdateWidget (MiniGameRanking.RankingPlayer player, int r, bool rankingUp){
        Player = player;

        SetInfo (r, rankingUp);
    }

    private void SetInfo (int r, bool rankingUp){
        if (r != Player.Position || init) {
            spriteArrow.SetSprite (rankingUp ? "arrow-up" : "arrow-down");
            // Ranks are shown one-based and padded to two digits, so r = 0 picks sprite rank-01.
            spriteRank.SetSprite ("rank-" + (r + 1).ToString ("00"));
        }

        UpdateLabelsAndAvatar ();
    }

    public void UpdateLabelsAndAvatar(){
        labelUserName.text = Player.Points.Nickname; 
        labelLevel.text = Player.UserVars.Level+"";
        // Zero points show as an empty label rather than "0".
        labelPoints.text = Player.Points.FinalPoints != 0 ? Player.Points.FinalPoints + "" : "";
        avatar.InitImage (this.Player.UserVars.TalsavikId, 0.33f, 1, 0, Vector3.zero, avatar.GetComponent<Renderer>().sortingLayerName, -3, null);

        if (init) {
            init = false;
        }
    }
}
