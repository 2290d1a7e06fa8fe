/*
 * Shared behaviour for end-of-game popups. It keeps the popup from being closed by the player,
 * asks the server for double-or-nothing status on start, and closes itself when a ROOM_JOIN event
 * arrives, which is how a RepeatGame request ends. InitCommon, called by subclasses after their
 * own setup, plays the outcome sound and attaches the Facebook share handler. It also flags the
 * rate popup for winners and starts the rookie message and campaign chain. GetPoints and
 * GetOrderedPairPlayerList hold the point and pairing rules used by subclasses.
 */
using System;
using System.Collections.Generic;
using TaldaRio;
using TaldaRio.Extensions;
using Sfs2X.Core;
using Sfs2X.Entities.Data;
using UnityEngine;
using Math = System.Math;

public abstract class PopupEndGameBase : Popup
{
    protected override void OnAwake()
    {
        base.OnAwake();
        // The player cannot close this popup, and it is not stacked with other popups.
        Closable = false;
        isStackable = false;
    }

    protected override void OnStart()
    {
        base.OnStart();

        //Double or Nothing
        gameClient.RequestDoubleOrNothingStatus();
    }

    protected override void RegisterServerCommands()
    {
        base.RegisterServerCommands();
        // Joining a room, such as one created after RequestRepeat, closes this popup.
        SubscribeToServerEvent(SFSEvent.ROOM_JOIN, OnReceivedRoomJoin);
    }

    protected void RepeatGame()
    {
        // A loading popup named PopupCreatingGame is shown before the repeat request goes out.
        OpenPopup<PopupLoading>(
            p =>
                p.SetText(
                    Locales.GetInstance().Get("PopupLoading.creatingGame"),
                    string.Empty),
            null, "PopupCreatingGame");
        gameClient.RequestRepeat();
    }

    protected void ExitGame()
    {
        gameClient.RequestExitRoom(false);
    }

    protected void OnReceivedRoomJoin(ServerCommand command)
    {
        Close();
    }

    protected virtual void InitCommon(bool imWinner, long bet, long bag, bool isTie = false)
    {
        PersistentSingleton<AudioManager>.GetInstance().PlaySound(!imWinner ? "endgame-lose" : "endgame-win", true);

        var buttonShare = GetChildButton("ButtonShare");
        buttonShare.gameObject.SetActive(true);
        buttonShare.OnTouched += b =>
        {
            // Sharing proceeds only if the Facebook login check passes. The title is formatted
            // with the bet for a loss or the bag for a win, plus the game name twice.
            if (Node.CurrentScene.CheckFacebookLoginOrError("PopupSystem.FacebookShareReminder"))
            {
                var gameName = Locales.GetInstance().Get("game.presentationName");
                var title =
                    Locales.GetInstance()
                        .Get(
                            (!imWinner ? "PopupEndGame.Lose" : "PopupEndGame.Win") + ".ShareTitle",
                            !imWinner ? bet : bag, gameName, gameName);
                var message = Locales.GetInstance()
                    .Get((!imWinner ? "PopupEndGame.Lose" : "PopupEndGame.Win") + ".ShareDescription");
                TaldaRio.FacebookSDK.FacebookController.PostFeed(title, message);
            }
        };

        if (imWinner)
        {
            // Only winners set ShowRatePopup; losers leave it unchanged.
            gameClient.ShowRatePopup = true;
        }

        ShowEndgamePopups(imWinner);
    }

    protected virtual void ShowEndgamePopups(bool imWinner)
    {
        // All four instances must exist, otherwise neither the rookie message nor any campaign is
        // shown.
        if (PersistentSingleton<GameClient>.Instance != null &&
            PersistentSingleton<GameController>.Instance != null &&
            Locales.Instance != null &&
            Node.CurrentScene != null)
        {
            var roomVariables = gameClient.GetRoomVariables("r");
            // The rookie flag comes from room variable r and counts as false when that variable is
            // absent.
            var rookie = roomVariables != null && roomVariables.GetBool("rookie");
            if (rookie)
            {
                ShowMessage(Locales.Instance.Get("RookieMessage.endGame"));
            }

            var scene = GameController.GetCurrentScene();
            // GameEnd campaigns run first, then those for the win or lose zone, chained as one
            // coroutine; each step is null when there is no current scene.
            StartCoroutine(CoroutineExt.Chain(this,
                !scene ? null : scene.ShowCampaigns(Scene.CampaignZone.GameEnd),
                !scene ? null : (imWinner
                    ? scene.ShowCampaigns(Scene.CampaignZone.GameEndWin)
                    : scene.ShowCampaigns(Scene.CampaignZone.GameEndLose))
                )
            );
        }
    }

    protected int GetNumPlayers(List<GameObject> playerBoxes)
    {
        var numPlayers = 0;
        for (var i = 0; i < playerBoxes.Count; ++i)
            if (playerBoxes[i].activeSelf)
                ++numPlayers;
        return numPlayers;
    }

    protected static long GetPoints(bool imWinner, long points, long bet, int numPlayers)
    {
        if (imWinner)
            return points;

        // A loser earns bet*numPlayers/100 points but never less than a tenth of MinCoinsGame. Bet
        // 500 with 4 players gives 20, and with MinCoinsGame 1000 the floor of 100 is returned.
        var minPoints = PersistentSingleton<GameClient>.Instance.MinCoinsGame / 10;
        var losePoints = (bet * numPlayers / 100);
        return losePoints >= minPoints ? losePoints : minPoints;
    }

    protected List<Pair<PlayerPoints, PlayerPoints>> GetOrderedPairPlayerList(List<PlayerPoints> players,
        bool inverseSort = false)
    {
        // Pairing needs indexes 0 to 3; with fewer players an empty list comes back.
        if (players.Count < 4)
            return new List<Pair<PlayerPoints, PlayerPoints>>(0);

        // Players at indexes 0 and 2 form one pair, and 1 and 3 the other.
        var paires = new List<Pair<PlayerPoints, PlayerPoints>>(2)
        {
            new Pair<PlayerPoints, PlayerPoints>(players[0], players[2]),
            new Pair<PlayerPoints, PlayerPoints>(players[1], players[3])
        };
        // Order comes from PlayerPoints.CompareTo over both pairs; inverseSort swaps the two
        // pairs' operands to reverse it.
        if (inverseSort)
            paires.Sort((x, y) => y.First.CompareTo(y.Second, x.First, x.Second));
        else
            paires.Sort((x, y) => x.First.CompareTo(x.Second, y.First, y.Second));
        return paires;
    }
}
