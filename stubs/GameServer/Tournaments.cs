// Stands in for the game server's tournament extension (part of the game server stand-in): the active tournament,
// the games of its rounds and each user's standing are the data handed to it; it answers and pushes tournament.*.
using System;
using System.Collections.Generic;
using Sfs2X.Entities.Data;

namespace GameServer
{
	public class TournamentData
	{
		// The active tournament as the client reads it (title, coins, maxPlayers, countPlayers, rounds...); null: none.
		public ISFSObject Tournament;
		// The games of each round, by round id.
		public readonly Dictionary<int, ISFSArray> Games = new Dictionary<int, ISFSArray>();
		// Each user's standing (joined, playing, winner, free), by user name.
		public readonly Dictionary<string, SFSObject> Standings = new Dictionary<string, SFSObject>();
		// The room a user is put in to play a round.
		public string Room = "Tournament";
	}

	public partial class Server
	{
		public readonly TournamentData Tournaments = new TournamentData();

		// Adds the tournament extension to the zone's handler (after UseLobbyZone): tournament.next and .info answer
		// from the data, .join registers the user (joined and playing, one more player), .play puts the user in the room.
		public void UseTournaments()
		{
			Action<SfsUser, string, ISFSObject> other = OnExtension;
			OnExtension = (user, cmd, p) =>
			{
				switch (cmd)
				{
					case "tournament.next":
						PushTournament(user, cmd);
						break;
					case "tournament.info":
						PushTournamentInfo(user, p.GetInt("idRound"));
						break;
					case "tournament.join":
						SFSObject standing = Standing(user);
						standing.PutBool("joined", true);
						standing.PutBool("playing", true);
						Tournaments.Tournament.PutInt("countPlayers", Tournaments.Tournament.GetInt("countPlayers") + 1);
						PushTournament(user, cmd);
						break;
					case "tournament.play":
						JoinRoom(user, Tournaments.Room);
						break;
					default:
						if (other != null) other(user, cmd, p);
						break;
				}
			};
		}

		// The user's standing, made empty if there is none.
		public SFSObject Standing(SfsUser user)
		{
			SFSObject standing;
			if (!Tournaments.Standings.TryGetValue(user.Name, out standing))
				Tournaments.Standings[user.Name] = standing = new SFSObject();
			return standing;
		}

		// Pushes the command (tournament.next, .join, .loseRound, .winRound, .winTournament) with the user's standing
		// and the tournament.
		public void PushTournament(SfsUser user, string cmd)
		{
			var p = new SFSObject();
			SFSObject standing = Standing(user);
			foreach (string key in standing.GetKeys()) p.Put(key, standing.GetData(key));
			if (Tournaments.Tournament != null) p.PutSFSObject("tournament", Tournaments.Tournament);
			Push(user, cmd, p);
		}

		// Pushes tournament.info for a round: the round id, its games and the tournament.
		public void PushTournamentInfo(SfsUser user, int round)
		{
			var p = new SFSObject();
			ISFSArray games;
			p.PutInt("idRound", round);
			p.PutSFSArray("games", Tournaments.Games.TryGetValue(round, out games) ? games : new SFSArray());
			if (Tournaments.Tournament != null) p.PutSFSObject("tournament", Tournaments.Tournament);
			Push(user, "tournament.info", p);
		}
	}
}
