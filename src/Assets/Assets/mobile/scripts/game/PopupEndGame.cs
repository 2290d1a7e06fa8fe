/*
 * Builds the end-of-game popup. Init sets the win or lose background, coin and point labels, and
 * collects one PlayerPoints entry per active player box. It then lays the players out either as up
 * to four single slots or as two pairs, and finishes with the base InitCommon for sound, sharing
 * and campaigns. OnStart wires Close to ExitGame and Continue to RepeatGame, and hides Continue
 * for some room types. The players list is shared state filled by SetPlayers through the
 * overridable AddPlayer, which reads finalPoints, so Init stores finalPoints before collecting
 * players.
 */
using System.Collections.Generic;
using TaldaRio;
using TaldaRio.Extensions;
using Sfs2X.Entities.Data;
using UnityEngine;
using Button = TaldaRio.Button;

public class PopupEndGame : PopupEndGameBase
{
    public GameObject WidgetEndGamePlayer;
    /// <summary>
    /// Final points per active player box, in active-box order; read by AddPlayer.
    /// </summary>
    protected int[] finalPoints;
    protected Button buttonContinue;
    /// <summary>
    /// Passed on to every player widget, and in pair games without round data it hides the pair
    /// total label when false.
    /// </summary>
    private bool hasPoints;

    /// <summary>
    /// SetPlayers appends to this list and returns it, so Init's assignment keeps the same
    /// instance.
    /// </summary>
    protected List<PlayerPoints> players = new List<PlayerPoints>(4);

    protected override void OnStart()
    {
        base.OnStart();

        // An open PopupManualAbsent is dismissed before the results are set up.
        if (PersistentSingleton<GameController>.Instance.CurrentScene.IsPopupOpen<PopupManualAbsent>())
        {
            PopupManualAbsent popupManualAbsent =
                PersistentSingleton<GameController>.Instance.CurrentScene.FindPopup<PopupManualAbsent>();
            popupManualAbsent.Dismiss();
        }
        var buttonClose = GetChildButton("ButtonClose");
        buttonClose.OnTouched += b => ExitGame();
        buttonContinue = GetChildButton("ButtonContinue");
        buttonContinue.OnTouched += b => RepeatGame();

        // Fast, pairs and private rooms, and rooms with more than one round, lose Continue and get
        // the centred share button instead.
        if (gameClient.GetRoomFast() || gameClient.GetRoomPairs() || gameClient.GetRoomRounds() > 1 ||
            gameClient.GetRoomPrivate())
            HideButtonContinue();
    }

    protected virtual void HideButtonContinue()
    {
        buttonContinue.gameObject.SetActive(false);

        var buttonShare = GetChildButton("ButtonShare").gameObject;
        buttonShare.SetActive(true);
        // Only x is reset to 0, placing the share button at its parent's origin horizontally while
        // keeping its height.
        buttonShare.transform.localPosition = new Vector2(0, buttonShare.transform.localPosition.y);
    }

    public void Init(bool imWinner, long winnerId, int points, List<GameObject> playerBoxes, int[] finalPoints,
        long bet, long bag, bool pairs, bool inverseSort = false, bool hasPoints = true, bool showPawn = false,
        Color colorPawn = new Color())
    {
        this.hasPoints = hasPoints;
        // Must be set before SetPlayers below, because AddPlayer and its overrides index into it.
        this.finalPoints = finalPoints;
        GetChildLabel("LabelContinue").text = Locales.GetInstance()
            .Get("PopupEndGame." + (!imWinner ? "Lose" : "Win") + ".ContinueLabel");
        GetChildLabel("LabelShare").text = Locales.GetInstance()
            .Get("PopupEndGame." + (!imWinner ? "Lose" : "Win") + ".ShareLabel");
        InitBackground(imWinner, winnerId, points, bet, bag,
            GetNumPlayers(playerBoxes), pairs, showPawn, colorPawn);
        // Players are sorted by final points only when not in pairs; pair games keep box order
        // because GetOrderedPairPlayerList pairs indexes 0 with 2 and 1 with 3.
        players = SetPlayers(playerBoxes, finalPoints, inverseSort, !pairs);
        if (pairs)
            InitAsPairGame(inverseSort);
        else
            InitAsNonPairGame();
        // Runs last: the base class plays the outcome sound, wires the share button and starts the
        // end-game campaigns.
        InitCommon(imWinner, bet, bag);
    }

    private void InitAsNonPairGame()
    {
        GetChildGameObject("PairsResult").SetActive(false);
        // Only the first four players get a slot, VirtualPlayerPosition1 to 4. Here RoundPoints is
        // empty, because AddPlayer passes new int[0], so the widget gets zero rounds;
        // PopupEndGameRound supplies real per-round arrays.
        for (var i = 0; i < players.Count; ++i)
            if (i < 4)
            {
                var posPlayer = GetChildTransform("VirtualPlayerPosition" + (i + 1));
                CreatePlayer(posPlayer).Init(players[i], players[i].RoundPoints.Length, defaultZ, false, i + 1, hasPoints);
            }
    }

    /// <summary>
    /// Overridden by PopupEndGameRound to use its own prefab; the new widget is parented under the
    /// given slot.
    /// </summary>
    protected virtual EndRoundPlayerWidget CreatePlayer(Transform parent)
    {
        return InstantiateObject(WidgetEndGamePlayer, parent).GetComponent<EndRoundPlayerWidget>();
    }

    protected virtual void InitAsPairGame(bool inverseSort = false)
    {
        transform.FindChild("SpriteBgResults").gameObject.SetActive(false);

        var panelPairsResult = transform.FindChild("PairsResult").gameObject.GetComponent<Node>();
        panelPairsResult.gameObject.SetActive(true);
        // With fewer than four collected players no pairs come back and the loop creates nothing.
        var orderedPlayers = GetOrderedPairPlayerList(players, inverseSort);
        for (var i = 0; i < orderedPlayers.Count; ++i)
        {
            // Pair i fills slots 2i+1 and 2i+2, so pair 0 takes slots 1 and 2 and pair 1 takes 3
            // and 4.
            var posFirstPlayer = GetChildTransform("VirtualPlayerPairPosition" + (i * 2 + 1));
            CreatePlayer(posFirstPlayer).Init(orderedPlayers[i].First, orderedPlayers[i].First.RoundPoints.Length,
                defaultZ, true, i * 2 + 1, hasPoints);
            var posSecondPlayer = GetChildTransform("VirtualPlayerPairPosition" + (i * 2 + 2));
            // The round count for both partners comes from the first partner's array.
            CreatePlayer(posSecondPlayer).Init(orderedPlayers[i].Second, orderedPlayers[i].First.RoundPoints.Length,
                defaultZ, true, i * 2 + 2, hasPoints);
            if (orderedPlayers[i].First.RoundPoints.Length > 0)
            {
                // Each round label shows the partners' summed points: with rounds [10,5] and [3,7]
                // the labels read 13 and 12. The int sum is computed before string.Empty turns it
                // into text.
                for (var j = 0; j < orderedPlayers[i].First.RoundPoints.Length; ++j)
                    panelPairsResult.GetChildLabel("Pair" + i + "/Labels/LabelPointsRound" + (j + 1)).text =
                        orderedPlayers[i].First.RoundPoints[j] + orderedPlayers[i].Second.RoundPoints[j] + string.Empty;
                panelPairsResult.GetChildLabel("Pair" + i + "/Labels/LabelTotalPointsValue").text =
                    orderedPlayers[i].First.FinalPoints + orderedPlayers[i].Second.FinalPoints + string.Empty;
            }
            else
            {
                // Without per-round data only the combined final total is shown, or the label is
                // hidden when points are not used.
                var pairPoints = panelPairsResult.GetChildLabel("Pair" + i + "/LabelPairPoints");
                if (hasPoints)
                    pairPoints.text = orderedPlayers[i].First.FinalPoints + orderedPlayers[i].Second.FinalPoints + string.Empty;
                else
                    pairPoints.SetActive(false);
            }
        }
    }

    private void InitBackground(bool imWinner, long winnerId, int points, long bet, long bag, int numPlayers,
        bool pairs, bool showPawn = false, Color colorPawn = new Color())
    {
        // Win and lose differ in background sprite, clouds, prize sprite and title text.
        GetComponent<tk2dBaseSprite>().SetSprite(!imWinner ? "bgMiniPopLose" : "bgMiniPop");
        GetChildGameObject("CloudsLose").SetActive(!imWinner);
        GetChildGameObject("CloudsWin").SetActive(imWinner);
        GetChildSprite("SpriteWinnerPrice").gameObject.SetActive(imWinner);
        GetChildLabel("LabelTitle").text = Locales.GetInstance()
            .Get("PopupEndGame." + (!imWinner ? "Lose" : "Win") + ".TitleLabel");

        var pawnWin = GetChildSprite("PawnWinColor");
        var pawnLose = GetChildSprite("PawnLoseColor");
        // Both pawn sprites receive the same colour, but only the one matching the outcome is
        // shown; without showPawn both stay hidden.
        if (showPawn)
        {
            pawnLose.color = pawnWin.color = colorPawn;
            pawnWin.SetActive(imWinner);
            pawnLose.SetActive(!imWinner);
        }
        else
        {
            pawnWin.SetActive(false);
            pawnLose.SetActive(false);
        }

        InitGamePlayerResults(imWinner, winnerId, points, bet, bag, numPlayers, pairs);
    }

    protected void InitGamePlayerResults(bool imWinner, long winnerId, int points, long bet, long bag, int numPlayers,
        bool pairs = false)
    {
        // Shows the avatar for gameClient.GetPlayerTalsavikId(); the winnerId argument is not used
        // here.
        ShowAvatar(gameClient.GetPlayerTalsavikId());
        // A loser sees the bet as a loss. A winner sees the bag, halved with integer division in
        // pair games: bag 1001 shows +500.
        GetChildLabel("LabelCoins").text = !imWinner ? ("-" + bet.ToStringLocale()) : ("+" + (bag/(!pairs ? 1 : 2)).ToStringLocale());
        // Both outcomes show a gain; GetPoints applies a minimum for losers.
        GetChildLabel("LabelPoints").text = "+" + GetPoints(imWinner, points, bet, numPlayers).ToStringLocale();
    }

    protected virtual void ShowAvatar(long winnerId)
    {
        GetChildGameObject("SpriteAvatarWinner").GetComponent<AvatarRemoteSprite>()
            .SetAvatarSprite(winnerId, AvatarRemoteSprite.AvatarType.Auto);
    }

    public List<PlayerPoints> SetPlayers(List<GameObject> playerBoxes, int[] finalPoints, bool sort)
    {
        return SetPlayers(playerBoxes, finalPoints, false, sort);
    }

    public List<PlayerPoints> SetPlayers(List<GameObject> playerBoxes, int[] finalPoints, bool inverseSort, bool sort)
    {
        var count = 0;
        // count numbers only the active boxes, so finalPoints is read in active-box order. For
        // boxes [active, inactive, active], the two players get finalPoints[0] and finalPoints[1].
        for (var i = 0; i < playerBoxes.Count; ++i)
        {
            if (!playerBoxes[i].activeSelf)
                continue;
            var widgetPlayerBox = playerBoxes[i].GetComponent<WidgetPlayerBox>();
            AddPlayer(widgetPlayerBox.UserVars.TalsavikId, gameClient.GetNickname(widgetPlayerBox.UserVars.PlayerId), count);
            ++count;
        }

        // Sorts ascending by final points, or descending when inverseSort is set; with sort false
        // the box order is kept.
        if (sort && inverseSort)
            players.Sort((x, y) => y.FinalPoints.CompareTo(x.FinalPoints));
        else if (sort)
            players.Sort((x, y) => x.FinalPoints.CompareTo(y.FinalPoints));
        return players;
    }

    protected virtual void AddPlayer(long talsavikId, string nickname, int pos)
    {
        // A position outside finalPoints yields 0 points instead of throwing; round points are
        // left empty.
        players.Add(new PlayerPoints(talsavikId, nickname, new int[0],
            pos < 0 || pos >= finalPoints.Length ? 0 : finalPoints[pos]));
    }
}
