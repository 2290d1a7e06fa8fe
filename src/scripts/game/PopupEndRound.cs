/*
 * Shows scores between rounds and at the end of a round-based game, either as up to four players
 * or as two pairs. Three round widgets are placed relative to the current round. Init builds its
 * own sorted player list from the active boxes and per-round data, shows only the matching layout,
 * and sets a countdown. OnUpdate runs that countdown down each frame and closes the popup at zero.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using TaldaRio;
using Sfs2X.Entities.Data;
using UnityEngine;

public class PopupEndRound : Popup
{
    public GameObject WidgetEndRoundPlayer;
    /// <summary>
    /// Seconds left before the popup closes itself; at or below zero the countdown stops.
    /// </summary>
    protected float remainingTime = 20f;

    protected override void OnAwake()
    {
        base.OnAwake();

        var buttonClose = GetChildButton("ButtonClose");
        // The close button is optional; a missing one is simply not wired.
        if (buttonClose != null)
            buttonClose.OnTouched += b => Close();

        Closable = false;
        isStackable = false;
    }


    public void Init(List<GameObject> playerBoxes, int numRound, bool endGame, ISFSArray finalPointsPerRound,
        int[] finalPoints, int inBetweenRoundsTime, bool pairs, bool inverseSort = false)
    {
        GetChildLabel("LabelNumRounds").text = numRound.ToString(CultureInfo.InvariantCulture);

        var players = SetPlayers(playerBoxes, finalPointsPerRound, finalPoints, inverseSort, !pairs);

        // Hides the layout not in use and fills the other: pairs hides Normal and fills Pair.
        transform.FindChild(!pairs ? "Pair" : "Normal").gameObject.SetActive(false);
        InitWidgets(transform.FindChild(!pairs ? "Normal" : "Pair").gameObject.GetComponent<Node>(), players, numRound, pairs);

        // Between rounds the close button is hidden and the popup closes after inBetweenRoundsTime
        // seconds. At game end the timer label is hidden and the countdown starts at 1000, so the
        // popup still closes itself after about that many seconds unless the button is used.
        if (!endGame)
        {
            GetChildButton("ButtonClose").gameObject.SetActive(false);
            remainingTime = inBetweenRoundsTime;
        }
        else
        {
            GetChildLabel("LabelRemainingTime").gameObject.SetActive(false);
            remainingTime = 1000;
        }
    }

    private void InitWidgets(Node node, List<PlayerPoints> players, int numRound, bool pairs)
    {
        node.gameObject.SetActive(true);
        if (pairs)
        {
            // This branch indexes players 0 to 3 directly and so needs four players.
            var orderedPlayers = GetOrderedPairPlayerList(players);
            InitPairLabels(node, orderedPlayers, numRound);
            for (var i = 0; i < 2; ++i)
            {
                var posFirstPlayer = GetChildTransform("VirtualPlayerPairPosition" + (i * 2 + 1));
                CreatePlayer(posFirstPlayer).Init(orderedPlayers[i].First, numRound,
                    defaultZ, true, i * 2 + 1, true);
                var posSecondPlayer = GetChildTransform("VirtualPlayerPairPosition" + (i * 2 + 2));
                CreatePlayer(posSecondPlayer).Init(orderedPlayers[i].Second, numRound,
                    defaultZ, true, i * 2 + 2, true);
            }
        }
        else
        {
            for (var i = 0; i < players.Count; ++i)
                if (i < 4)
                {
                    var posPlayer = GetChildTransform("VirtualPlayerPosition" + (i + 1));
                    CreatePlayer(posPlayer).Init(players[i], numRound, defaultZ, false, i + 1, true);
                }
        }

        // Widget k (1 to 3) gets k - numRound, so in round 2 the offsets are -1, 0 and 1.
        for (var i = 0; i < 3; ++i)
        {
            var round = GetChildWidget<EndRoundRoundWidget>("WidgetRound" + (i + 1));
            round.Init(i + 1 - numRound, players.Count, pairs);
        }
    }

    protected virtual EndRoundPlayerWidget CreatePlayer(Transform parent)
    {
        return InstantiateObject(WidgetEndRoundPlayer, parent).GetComponent<EndRoundPlayerWidget>();
    }

    private static void InitPairLabels(Node node, List<Pair<PlayerPoints, PlayerPoints>> players, int numRound)
    {
        // Every player's RoundPoints must hold at least numRound entries; each label is the pair's
        // summed points for that round.
        for (var i = 0; i < numRound; ++i)
            for (var j = 0; j < 2; ++j)
                node.GetChildLabel("Pair" + j + "/LabelPointsRound" + (i + 1)).text =
                    players[j].First.RoundPoints[i] + players[j].Second.RoundPoints[i] + string.Empty;
        for (var i = 0; i < 2; ++i)
            node.GetChildLabel("Pair" + i + "/LabelTotalPointsValue").text =
                players[i].First.FinalPoints + players[i].Second.FinalPoints + string.Empty;
    }

    private List<Pair<PlayerPoints, PlayerPoints>> GetOrderedPairPlayerList(List<PlayerPoints> players)
    {
        var paires = new List<Pair<PlayerPoints, PlayerPoints>>(2)
        {
            new Pair<PlayerPoints, PlayerPoints>(players[0], players[2]),
            new Pair<PlayerPoints, PlayerPoints>(players[1], players[3])
        };
        // Pairs are ordered in reverse when IdVideoGame equals 2, using the same
        // PlayerPoints.CompareTo rule as the end-game popup.
        if (gameClient.IdVideoGame == 2)
            paires.Sort((x, y) => y.First.CompareTo(y.Second, x.First, x.Second));
        else
            paires.Sort((x, y) => x.First.CompareTo(x.Second, y.First, y.Second));
        return paires;
    }

    public List<PlayerPoints> SetPlayers(List<GameObject> playerBoxes, ISFSArray finalPointsPerRound,
        int[] finalPoints, bool sort)
    {
        return SetPlayers(playerBoxes, finalPointsPerRound, finalPoints, false, sort);
    }
    public List<PlayerPoints> SetPlayers(List<GameObject> playerBoxes, ISFSArray finalPointsPerRound,
        int[] finalPoints, bool inverseSort, bool sort)
    {
        var players = new List<PlayerPoints>(4);

        var count = 0;
        // count numbers active boxes only and indexes finalPoints without clamping, so finalPoints
        // needs one entry per active box.
        foreach (var widgetPlayerBox in playerBoxes.Where(t => t.activeSelf).Select(t => t.GetComponent<WidgetPlayerBox>()))
        {
            players.Add(new PlayerPoints(widgetPlayerBox.UserVars.TalsavikId,
                gameClient.GetNickname(widgetPlayerBox.UserVars.PlayerId),
                GetPlayerPointsPerRound(count, finalPointsPerRound), finalPoints[count]));
            ++count;
        }
        // Sorts ascending by final points, descending with inverseSort, and leaves the order
        // unchanged when sort is false.
        if (sort && inverseSort)
            players.Sort((x, y) => y.FinalPoints.CompareTo(x.FinalPoints));
        else if (sort)
            players.Sort((x, y) => x.FinalPoints.CompareTo(y.FinalPoints));
        return players;
    }

    private static int[] GetPlayerPointsPerRound(int posPlayer, ISFSArray finalPointsPerRound)
    {
        var playerPointsPerRound = new int[finalPointsPerRound.Size()];
        for (var i = 0; i < finalPointsPerRound.Size(); ++i)
            playerPointsPerRound[i] = finalPointsPerRound.GetIntArray(i)[posPlayer];
        return playerPointsPerRound;
    }

    protected override void OnUpdate()
    {
        base.OnUpdate();
        if (remainingTime <= 0)
            return;

        remainingTime -= Time.deltaTime;
        // Shows whole seconds padded to two digits: 7.6 seconds left shows 00:07, while values of
        // 100 or more print three digits.
        GetChildLabel("LabelRemainingTime").text = " 00:" + ((int)remainingTime).ToString("D2");
        // Closes on the frame the time first drops to zero or below; later frames return early.
        if (remainingTime <= 0)
            Close();
    }
}
