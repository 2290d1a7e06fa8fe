/*
 * Builds and refreshes an on-screen ranking for a mini game. It shows one band per player, or in
 * pairs games two team bands, with the versus icon visible only then. Init must run first: it
 * resets everything, keeps the player boxes and sort flags, builds RankingPlayer entries from each
 * box's UserVars and clones band prefabs under child anchors named by index. UpdateData later
 * writes incoming scores into those entries, sorts copies of them and hands each copy to the band
 * at its new rank, recording that rank back in Position. UpdatePlayerBoxesData patches one entry
 * when a box changes, and the ranking button slides the widget in and out.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using TaldaRio;

public class MiniGameRanking : Node
{
    /// <summary>
    /// Prefabs cloned once per band; the single-player and team variants are kept apart.
    /// </summary>
    public GameObject RankingBandWidget;
    public GameObject RankingPairBandWidget;

    private GameObject versusIcon;
    /// <summary>
    /// Outside pairs games, holds only boxes with a nonzero TalsavikId, in box order; in pairs
    /// games, one entry for each of the first four boxes.
    /// </summary>
    private List<RankingPlayer> players;
    private List<GameObject> playerBoxes;
    private List<MiniGameRankingBand> rankingBands;
    private List<MiniGameRankingPairBand> rankingPairBands;
    private bool visible;
    /// <summary>
    /// True sorts with PlayerPoints.CompareTo, false with ReverseCompareTo.
    /// </summary>
    private bool descendent;
    private bool pairsGame;
    private bool communityBoard;
    /// <summary>
    /// Local position captured in OnStart, used by ToggleWidget as the place to return to.
    /// </summary>
    private Vector3 originalPosition;

    protected override void OnAwake()
    {
        this.versusIcon = GetChildSprite("VersusSprite").gameObject;
        this.players = new List<RankingPlayer>();
        this.playerBoxes = new List<GameObject>();
        this.rankingBands = new List<MiniGameRankingBand>();
        this.rankingPairBands = new List<MiniGameRankingPairBand>();
        base.OnAwake();
    }

    protected override void OnStart()
    {
        // Taken before any toggle has moved the widget, so it is the resting position.
        this.originalPosition = transform.localPosition;
        GetButton("ButtonMiniGameRanking").OnTouched = ( b =>
            {
                ToggleWidget();
            });
    }

    /// <summary>
    /// Clear runs first so bands from an earlier game are destroyed and the anchor numbering
    /// restarts at 0.
    /// </summary>
    public void Init(List<GameObject> boxes, bool descendentSort, bool isCommunityBoard, bool isPairsGame)
    {
        Clear();
        this.playerBoxes = boxes;
        this.descendent = descendentSort;
        this.communityBoard = isCommunityBoard;
        this.pairsGame = isPairsGame;

        this.versusIcon.SetActive(pairsGame);

        if (this.pairsGame)
        {
            // Reads the first four boxes whatever their TalsavikId, so pairs games need at least
            // four boxes.
            for (int i = 0; i < 4; i++)
            {
                var rankingPlayer = CreatePlayerFromUserVars(playerBoxes[i].GetComponent<WidgetSmallPlayerBox>().UserVars, i);
                players.Add(rankingPlayer);
            }

            // Teams are boxes 0 and 2 against boxes 1 and 3.
            var firstTeam = new Pair<RankingPlayer, RankingPlayer>(players[0], players[2]);
            var secondTeam = new Pair<RankingPlayer, RankingPlayer>(players[1], players[3]);

            AddPairBand(firstTeam);
            AddPairBand(secondTeam);
        }
        else
        {
            for (int i = 0; i < playerBoxes.Count; i++)
            {
                var boxUserVars = playerBoxes[i].GetComponent<WidgetSmallPlayerBox>().UserVars;

                // Boxes with a zero TalsavikId get neither an entry nor a band, so band index and
                // box index can differ.
                if (boxUserVars.TalsavikId != 0L)
                {
                    var rankindPlayer = CreatePlayerFromUserVars(boxUserVars, i);
                    players.Add(rankindPlayer);
                    AddBand(rankindPlayer);
                }
            }
        }
    }

    /// <summary>
    /// Returns the entries with a nonzero TalsavikId, keeping their order; UpdateData indexes
    /// incoming points against this list.
    /// </summary>
    private List<RankingPlayer> CollapsePlayers()
    {
        var collapsed = new List<RankingPlayer>();

        for (int i = 0; i < players.Count; i++)
        {
            var playerData = players[i];
            if (playerData.UserVars.TalsavikId == 0)
            {
                continue;
            }

            collapsed.Add(playerData);
        }

        return collapsed;
    }

    /// <summary>
    /// Starts the player with an empty score array and zero points, with the nickname looked up by
    /// PlayerId; i becomes the initial Position.
    /// </summary>
    private static RankingPlayer CreatePlayerFromUserVars(UserVariables userVars, int i)
    {
        var points = new PlayerPoints(userVars.TalsavikId, GameController.GetInstance().Client.GetNickname(userVars.PlayerId), new int[0], 0);
        return new RankingPlayer(userVars, points, i);
    }

    private void AddBand(RankingPlayer player)
    {
        // Anchors are named RVirtualBand0, RVirtualBand1 and so on by current band count; if the
        // next anchor is missing, the player stays in the list without a band.
        var vPosition = GetChildTransform("RVirtualBand" + this.rankingBands.Count);
        if (vPosition == null)
        {
            return;
        }

        var rankBand = Instantiate(RankingBandWidget);

        // Parented first so that zero local position places the band exactly on its anchor.
        rankBand.transform.parent = vPosition;
        this.UpdateSortingOrder();

        rankBand.transform.localPosition = Vector2.zero;
        rankBand.transform.localScale = vPosition.localScale;

        var bandScript = rankBand.GetComponent<MiniGameRankingBand>();
        // The band count before adding is the band's starting rank.
        bandScript.Init(player, this.rankingBands.Count);

        this.rankingBands.Add(bandScript);
    }

    private void AddPairBand(Pair<RankingPlayer, RankingPlayer> bandPlayers)
    {
        // Team anchors are RVirtualBandPair0 and RVirtualBandPair1, chosen by current team band
        // count.
        var vPosition = GetChildTransform("RVirtualBandPair" + this.rankingPairBands.Count);
        var rankBand = Instantiate(RankingPairBandWidget);

        rankBand.transform.parent = vPosition;
        this.UpdateSortingOrder();

        rankBand.transform.localPosition = Vector2.zero;
        rankBand.transform.localScale = vPosition.localScale;

        var bandScript = rankBand.GetComponent<MiniGameRankingPairBand>();
        bandScript.Init(bandPlayers, this.communityBoard, this.rankingPairBands.Count);

        this.rankingPairBands.Add(bandScript);
    }

    /// <summary>
    /// Outside pairs games, playerPoints[i] belongs to the i-th entry with a nonzero TalsavikId.
    /// Extra values are ignored, and entries with no value keep their previous FinalPoints.
    /// </summary>
    public void UpdateData(int[] playerPoints)
    {
        if (this.pairsGame)
        {
            this.UpdatePairsGameData(playerPoints);
            return;
        }

        var collapsedPlayers = CollapsePlayers();

        for (int i = 0; i < collapsedPlayers.Count; i++)
        {
            if (i >= this.players.Count || i >= playerPoints.Count())
            {
                continue;
            }

            collapsedPlayers[i].Points.FinalPoints = playerPoints[i];
        }

        var ordered = new List<RankingPlayer>();

        for (int i = 0; i < collapsedPlayers.Count; i++)
        {
            var player = collapsedPlayers[i];

            if (player == null)
            {
                UnityEngine.Debug.LogError("UpdateData MiniGameRanking, null player!");
                break;
            }

            // The copies keep the old Position, so each band can compare its new rank against the
            // previous one.
            ordered.Add( new RankingPlayer(player.UserVars, player.Points, player.Position ));
        }

        if (this.descendent)
        {
            ordered.Sort((x, y)=> {
                return (x.Points.CompareTo(y.Points));
            });
        }
        else
        {
            ordered.Sort((x, y)=> {
                return (x.Points.ReverseCompareTo(y.Points));
            });
        }

        // Relies on ordered having at least one entry per band. The arrow points up when the new
        // rank is below the old Position; for example, an entry at Position 2 that sorts to index
        // 0 gets an up arrow.
        for (int i = 0; i < rankingBands.Count; i++)
        {
            this.rankingBands[i].UpdateWidget(ordered[i], i, i < ordered[i].Position);

            // The copy's Position is stale, so the original entry is found by TalsavikId and given
            // the new rank.
            this.players.Find(player => player.UserVars.TalsavikId == ordered[i].UserVars.TalsavikId).Position = i;
        }
    }

    /// <summary>
    /// Teams are picked by each box's TablePosition (0 with 2, 1 with 3), not by list index.
    /// playerPoints[0] and [1] go to the first members of the teams. Indices 2 and 3 go to the
    /// partners only off the community board, so there each team is scored by one value.
    /// </summary>
    private void UpdatePairsGameData(int[] playerPoints)
    {
        var teams = new List<Pair<RankingPlayer, RankingPlayer>>(2) {
            new Pair<RankingPlayer, RankingPlayer>(this.GetPlayerAtTablePosition(0), this.GetPlayerAtTablePosition(2)),
            new Pair<RankingPlayer, RankingPlayer>(this.GetPlayerAtTablePosition(1), this.GetPlayerAtTablePosition(3))
        };

        teams[0].First.Points.FinalPoints = playerPoints[0];
        teams[1].First.Points.FinalPoints = playerPoints[1];

        if (!this.communityBoard)
        {
            teams[0].Second.Points.FinalPoints = playerPoints[2];
            teams[1].Second.Points.FinalPoints = playerPoints[3];
        }

        var teamData = teams.Select(pair => new Pair<RankingPlayer, RankingPlayer>(
            new RankingPlayer(pair.First.UserVars, pair.First.Points, pair.First.Position),
            new RankingPlayer(pair.Second.UserVars, pair.Second.Points, pair.Second.Position))).ToList();

        if (!communityBoard)
        {
            if (this.descendent)
            {
                teamData.Sort((x, y) => {
                    // Off the community board, the four-argument comparison takes both partners'
                    // points into account.
                    return (x.First.Points.CompareTo(x.Second.Points, y.First.Points, y.Second.Points));
                });
            }
            else
            {
                teamData.Sort((x, y) => {
                    return (x.First.Points.ReverseCompareTo(x.Second.Points, y.First.Points, y.Second.Points));
                });
            }
        }
        else
        {
            if (this.descendent)
            {
                teamData.Sort((x, y) => {
                    return (x.First.Points.CompareTo(y.First.Points));
                });
            }
            else
            {
                teamData.Sort((x, y) => {
                    return (x.First.Points.ReverseCompareTo(y.First.Points));
                });
            }
        }

        for (int i = 0; i < rankingPairBands.Count; i++)
        {
            // Only the top team gets an up arrow; every other team gets a down arrow.
            this.rankingPairBands[i].UpdateWidget(teamData[i], i, i == 0);
        }
    }

    /// <summary>
    /// The box list order is assumed to match the players order, so the box's index picks the
    /// entry. If no box has that TablePosition, it falls back to players[index].
    /// </summary>
    private RankingPlayer GetPlayerAtTablePosition(int index)
    {
        int indexInPlayers = 0;

        foreach (var playerBox in this.playerBoxes)
        {
            var box = playerBox.GetComponent<WidgetSmallPlayerBox>();
            if (box.TablePosition == index)
            {
                return players[indexInPlayers];
            }

            indexInPlayers++;
        }

        return players[index];
    }

    private void ToggleWidget()
    {
        // The target is the local position of the scene object named MiniGameRankingPosition.
        // Visible flips at once, so a tap during the 0.3 second move sends the widget back.
        Vector3 moveTo = visible ? originalPosition : GameObject.Find("MiniGameRankingPosition").transform.localPosition;

        var action = new NodeActionMoveTo(0.3f, moveTo);
        action.Interpolator = new TaldaRio.Interpolator.Fade();

        RunAction(action);

        visible = !visible;
    }

    /// <summary>
    /// Counts boxes with a nonzero TalsavikId; pairs team bands are rebuilt only when this is 4.
    /// </summary>
    private int NumValidPlayers()
    {
        int validPlayers = 0;

        for (int i = 0; i < this.playerBoxes.Count; i++)
        {
            var boxUserVars = this.playerBoxes[i].GetComponent<WidgetSmallPlayerBox>().UserVars;
            if (boxUserVars.TalsavikId != 0)
            {
                validPlayers++;
            }
        }

        return validPlayers;
    }

    public void UpdatePlayerBoxesData(WidgetSmallPlayerBox playerBox, int pos)
    {
        // Not in pairs, the players are only the seated ones in seat order, and a player new to them gets a band
        int index = this.pairsGame ? pos : this.playerBoxes.Take(pos).Count(box => box.GetComponent<WidgetSmallPlayerBox>().UserVars.TalsavikId != 0);
        // Example: box ids [5, 0, 7, 9] with pos 3 give Take(3) = [5, 0, 7], two of them nonzero,
        // so index is 2. In pairs games newPlayer is always false.
        bool newPlayer = !this.pairsGame && !this.players.Exists(player => player.UserVars.TalsavikId == playerBox.UserVars.TalsavikId);
        // A new player may be placed one past the end. Boxes with a zero TalsavikId are ignored.
        if (index >= this.players.Count + (newPlayer ? 1 : 0) || playerBox.UserVars.TalsavikId == 0)
        {
            return;
        }

        if (newPlayer)
        {
            // Inserting a placeholder shifts later entries so the list stays in box order before
            // the slot is filled.
            this.players.Insert(index, null);
        }
        // Position is set to the box index pos, not to the list index.
        this.players[index] = CreatePlayerFromUserVars(playerBox.UserVars, pos);

        if (newPlayer)
        {
            // The band takes the next free anchor by band count, not by index, so bands can sit
            // out of box order until the next UpdateData re-sorts them.
            AddBand(this.players[index]);
        }
        else if (this.pairsGame && NumValidPlayers() == 4)
        {
            // Old team bands are destroyed first so AddPairBand starts again at anchor 0.
            this.ClearPairRankings();

            var firstTeam = new Pair<RankingPlayer, RankingPlayer>(this.players[0], this.players[2]);                
            var secondTeam = new Pair<RankingPlayer, RankingPlayer>(this.players[1], this.players[3]);

            AddPairBand(firstTeam);
            AddPairBand(secondTeam);
        }
    }

    public void ClearGameState()
    {
        this.Clear();
    }

    private void ClearPairRankings()
    {
        if (this.rankingPairBands != null && this.rankingPairBands.Count > 0)
        {
            for (int i = this.rankingPairBands.Count - 1; i >= 0; i--)
            {
                Utils.Destroy(this.rankingPairBands[i].gameObject, 0.0f);
            }

            this.rankingPairBands.Clear();
        }
    }

    /// <summary>
    /// Band objects are destroyed in reverse before their lists are emptied. New lists replace
    /// players and playerBoxes, so the list a caller passed to Init is left as it was.
    /// </summary>
    private void Clear()
    {
        if (this.rankingBands != null && this.rankingBands.Count > 0)
        {
            for (int i = this.rankingBands.Count - 1; i >= 0; i--)
            {
                Utils.Destroy(this.rankingBands[i].gameObject, 0.0f);
            }

            this.rankingBands.Clear();
        }

        this.ClearPairRankings();

        this.players = new List<RankingPlayer>();
        this.playerBoxes = new List<GameObject>();
    }

    public class RankingPlayer
    {
        public UserVariables UserVars;
        public PlayerPoints Points;
        /// <summary>
        /// The box index when created, replaced by the latest rank after each UpdateData.
        /// </summary>
        public int Position;

        public RankingPlayer(UserVariables vars, PlayerPoints pps, int pos)
        {
            this.UserVars = vars;
            this.Points = pps;
            this.Position = pos;
        }
    }
}
