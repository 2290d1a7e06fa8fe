/*
 * Draws one team's row in a pairs-game ranking: two names, levels and avatars, one rank sprite, an
 * arrow and a single score. Init finds the children by name and draws right away, and UpdateData
 * later calls UpdateWidget with each re-sorted team. Unlike the single-player band, the arrow and
 * rank sprite are set again on every update.
 */
using UnityEngine;
using TaldaRio;

public class MiniGameRankingPairBand : Node
{
    public Pair<MiniGameRanking.RankingPlayer, MiniGameRanking.RankingPlayer> Players;
                   
    private tk2dSprite spriteArrow;
    private tk2dSprite spriteRank;
    private tk2dTextMesh labelPoints;
    private Avatar avatar0;
    private Avatar avatar1;
    private tk2dTextMesh labelUserName0;
    private tk2dTextMesh labelUserName1;
    private tk2dTextMesh labelLevel0;
    private tk2dTextMesh labelLevel1;
    /// <summary>
    /// When true, only the first member's points count as the team score.
    /// </summary>
    private bool communityBoard;

    public void Init(Pair<MiniGameRanking.RankingPlayer, MiniGameRanking.RankingPlayer> players, bool isCommunityBoard, int rank)
    {
        this.communityBoard = isCommunityBoard;

        this.spriteArrow = GetChildSprite("SpriteArrow");
        this.spriteRank = GetChildSprite("SpriteRank");
        this.labelPoints = GetChildLabel("LabelPoints");
        this.avatar0 = GetChildAvatar("Avatar0");
        this.avatar1 = GetChildAvatar("Avatar1");
        this.labelUserName0 = GetChildLabel("LabelUserName0");
        this.labelUserName1 = GetChildLabel("LabelUserName1");
        this.labelLevel0 = GetChildLabel("LabelLevel0");
        this.labelLevel1 = GetChildLabel("LabelLevel1");

        UpdateWidget(players, rank, rank == 0);
    }

    public void UpdateWidget(Pair<MiniGameRanking.RankingPlayer, MiniGameRanking.RankingPlayer> players, int rank, bool rankingUp)
    {
        Players = players;

        this.SetInfo(rank, rankingUp);
    }

    private void SetInfo(int rank, bool rankingUp)
    {
        spriteArrow.SetSprite(rankingUp ? "arrow-up" : "arrow-down");
        spriteRank.SetSprite("rank-" + (rank + 1).ToString("00"));

        UpdateLabelsAndAvatar();
    }

    public void UpdateLabelsAndAvatar()
    {
        // Off the community board the partners' points are added, so 120 and 80 show as 200. On
        // the community board the score is the first member's FinalPoints alone.
        var pairPoints = this.communityBoard ? this.Players.First.Points.FinalPoints :
            this.Players.First.Points.FinalPoints + this.Players.Second.Points.FinalPoints;

        // A score of zero shows as an empty label.
        labelPoints.text = pairPoints != 0 ? pairPoints + "" : "";

        labelUserName0.text = Players.First.Points.Nickname;
        labelUserName1.text = Players.Second.Points.Nickname;

        labelLevel0.text = Players.First.UserVars.Level + "";
        labelLevel1.text = Players.Second.UserVars.Level + "";

        // Both avatars use sorting order -4, where the single-player band uses -3.
        avatar0.InitImage(this.Players.First.UserVars.TalsavikId, 0.33f, 1, 0, Vector3.zero, avatar0.GetComponent<Renderer>().sortingLayerName, -4, null);
        avatar1.InitImage(this.Players.Second.UserVars.TalsavikId, 0.33f, 1, 0, Vector3.zero, avatar1.GetComponent<Renderer>().sortingLayerName, -4, null);
    }
}
