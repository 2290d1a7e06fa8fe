/*
 * Extends the end-game popup with per-round scores. It stores the server's per-round array before
 * calling the base Init, so its AddPlayer override can read each player's round points while
 * players are collected. It also swaps in a round-aware player prefab.
 */
using System.Collections.Generic;
using TaldaRio;
using Sfs2X.Entities.Data;
using UnityEngine;

public class PopupEndGameRound : PopupEndGame
{
    public GameObject WidgetEndGameRoundPlayer;
    private ISFSArray finalPointsPerRound;

    protected override void OnAwake()
    {
        base.OnAwake();
        Closable = false;
    }

    public void Init(bool imWinner, long winnerId, int points, List<GameObject> playerBoxes,
        ISFSArray finalPointsPerRound, int[] finalPoints, long bet, long bag, bool pairs)
    {
        // Must come before the base Init, which calls AddPlayer and thus GetPlayerPointsPerRound.
        this.finalPointsPerRound = finalPointsPerRound;
        Init(imWinner, winnerId, points, playerBoxes, finalPoints, bet, bag, pairs);
    }

    public void Init(bool imWinner, long winnerId, int points, List<GameObject> playerBoxes,
        ISFSArray finalPointsPerRound, int[] finalPoints, long bet, long bag, bool pairs, bool inverseSort)
    {
        this.finalPointsPerRound = finalPointsPerRound;
        Init(imWinner, winnerId, points, playerBoxes, finalPoints, bet, bag, pairs, inverseSort);
    }

    protected override EndRoundPlayerWidget CreatePlayer(Transform parent)
    {
        return InstantiateObject(WidgetEndGameRoundPlayer, parent).GetComponent<EndRoundPlayerWidget>();
    }

    protected override void AddPlayer(long talsavikId, string nickname, int pos)
    {
        // pos is clamped into finalPoints, so an index past the end reuses the last entry's total.
        players.Add(new PlayerPoints(talsavikId, nickname, GetPlayerPointsPerRound(pos),
            finalPoints[Mathf.Clamp(pos, 0, finalPoints.Length - 1)]));
    }

    /// <summary>
    /// Each element of finalPointsPerRound is one round's int array indexed by player. For rounds
    /// [[10,4],[2,8]] and position 1 this returns [4,8], with the position clamped per round.
    /// </summary>
    protected int[] GetPlayerPointsPerRound(int posPlayer)
    {
        var playerPointsPerRound = new int[finalPointsPerRound.Size()];
        for (var i = 0; i < finalPointsPerRound.Size(); ++i)
        {
            var pointsPerRound = finalPointsPerRound.GetIntArray(i);
            playerPointsPerRound[i] = pointsPerRound[Mathf.Clamp(posPlayer, 0, pointsPerRound.Length - 1)];
        }
        return playerPointsPerRound;
    }
}
