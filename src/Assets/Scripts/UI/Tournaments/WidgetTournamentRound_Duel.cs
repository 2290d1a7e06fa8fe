/*
 * Fills one duel card with the game's first two players. When there is no second player, the
 * second slot is marked not presented, and the first slot is left untouched when there are no
 * players at all.
 */
using UnityEngine;

namespace TaldaRio.Tournaments
{
    public class WidgetTournamentRoundDuel : Node
    {
        private TournamentGame game;

        public void Init(TournamentGame game)
        {
            this.game = game;

            WidgetTournamentPlayer player1 = GetChildGameObject("Player1").GetComponent<WidgetTournamentPlayer>();
            WidgetTournamentPlayer player2 = GetChildGameObject("Player2").GetComponent<WidgetTournamentPlayer>();

            if (game.Players.Count > 0)
            {
                player1.Init(game.Players[0]);
            }
            if (game.Players.Count > 1)
            {
                player2.Init(game.Players[1]);
            }
            else
            {
                player2.InitNotPresented();
            }
        }
    }
}
