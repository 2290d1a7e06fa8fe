/*
 * Scrollable page for one tournament round. Init stores the round and the winners flag and asks
 * the server for round info. OnTournamentInfo ignores replies for other rounds, replaces the
 * previous widgets with one duel widget per game, or with one winner widget per game that has a
 * winner, and lays them out two per row. The scroll-snap is then reloaded and moved to the last
 * item.
 */
using UnityEngine;
using System.Collections.Generic;
using TaldaRio.Extensions;
using Sfs2X.Entities.Data;

namespace TaldaRio.Tournaments
{
    public class WidgetTournamentRoundContent : Node
    {
        public GameObject WidgetTournamentRoundDuel;
        public GameObject WidgetTournamentWinner;

        private List<GameObject> duelList;

        private GameObject content;
        private UI.Behaviours.ScrollSnap snapWidget;
        private bool winners;
        private int round;

        /// <summary>
        /// Positions of the two placeholder columns. Their y difference is the row step.
        /// </summary>
        private Vector2 column1InitialPos, column2InitialPos;

        #region ON_AWAKE
        protected override void OnAwake()
        {
            base.OnAwake();

            column1InitialPos = GetChildGameObject("VirtualDuelColumn1").transform.localPosition;
            column2InitialPos = GetChildGameObject("VirtualDuelColumn2").transform.localPosition;

            content = GetChildGameObject("MainContent");
            snapWidget = GetComponent<UI.Behaviours.ScrollSnap>();
            duelList = new List<GameObject>();
        }
        #endregion

        #region ON_ENABLE
        protected override void RegisterServerCommands()
        {
            base.RegisterServerCommands();
            SubscribeToServerEvent("tournament.info", OnTournamentInfo);
        }
        #endregion

        #region INITILIZATION

        public void Init(int round, int defaultZ, bool winners)
        {
            this.round = round;
            this.defaultZ = defaultZ;
            this.winners = winners;
            gameClient.RequestTournamentInfo(round);
        }

        #endregion

        #region SERVER
        private void OnTournamentInfo(ServerCommand command)
        {
            // The row step is column2.y minus column1.y.
            float yDiff = column2InitialPos.y - column1InitialPos.y;
            Vector2 initialPos = column1InitialPos;
            SFSObject data = (SFSObject)command.SmartFoxEvent.Params["params"];
            // Replies for other rounds are dropped, since several round widgets can share the
            // "tournament.info" event.
            if (round == data.GetInt("idRound", -1))
            {
                ClearDuelList();

                List<TournamentGame> gamesList = SFSObjectWrapper<TournamentGame>.CreateFromArray(data.GetArray("games", new SFSArray()));

                for (int i = 0; i < gamesList.Count ; i++)
                {
                    GameObject item = null;
                    if (!winners)
                    {
                        item = InstantiateObject(WidgetTournamentRoundDuel, content.transform);
                        item.GetComponent<WidgetTournamentRoundDuel>().Init(gamesList[i]);
                    }
                    else//only for the last round
                    {
                        // The tournament object is parsed on each game to get the prize list shown
                        // with the winner.
                        ISFSObject tornament = data.GetObject("tournament", new SFSObject());
                        Tournament currentTornament=new Tournament(tornament);

                        TournamentPlayer player = null;

                        for (int j = 0; j < gamesList[i].Players.Count; j++)
                        {
                            // If more than one player is flagged Winner, the last one found is
                            // used.
                            if (gamesList[i].Players[j].Winner)
                            {
                                player = gamesList[i].Players[j];
                            }
                                
                        }
                        if (player != null)
                        {
                            item = InstantiateObject(WidgetTournamentWinner, content.transform);
                            item.GetComponent<WidgetTournamentWinner>().Init(player, currentTornament.Prizes);
                        }
                        
                    }
                    if (item != null)
                    {
                        // Layout by loop index i: item 0 is at column1, item 1 at column2's x on
                        // the same row, item 2 at column1.x one step lower, and so on. A game with
                        // no widget does not advance the position, yet still counts toward the
                        // parity.
                        item.transform.localPosition = initialPos;
                        initialPos.x = i % 2 != 1 ? column2InitialPos.x : column1InitialPos.x;
                        initialPos.y = i % 2 != 0 ? initialPos.y + yDiff : initialPos.y;

                        duelList.Add(item);
                    }
                }

                // With no items this is -1. Otherwise the view starts on and jumps to the last
                // item.
                snapWidget.StartingScreen = duelList.Count - 1;
                snapWidget.Reload();
                snapWidget.MoveTo(duelList.Count - 1, true);
            }
        }

        private void ClearDuelList()
        {
            for (int i = 0; i < duelList.Count; i++)
            {
                Destroy(duelList[i]);
            }
            duelList.Clear();
        }
        #endregion
    }
}
