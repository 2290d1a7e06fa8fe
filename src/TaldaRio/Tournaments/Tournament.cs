using System;
using System.Collections.Generic;
using Sfs2X.Entities.Data;
using TaldaRio.Extensions;

namespace TaldaRio.Tournaments
{
	/// <summary>
	/// A tournament as the server's tournament.* commands send it: title, price, places, rounds and prizes.
	/// </summary>
	public class Tournament
	{
		public string Title { get; private set; }
		public string Description { get; private set; }
		public int Coins { get; private set; }
		public int MaxPlayer { get; private set; }
		public int CountPlayers { get; private set; }
		public List<TournamentRound> Rounds { get; private set; }
		public List<Benefit> Prizes { get; private set; }

		public Tournament(ISFSObject obj)
		{
			Title = obj.GetString("title", string.Empty);
			Description = obj.GetString("description", string.Empty);
			Coins = obj.GetInt("coins", 0);
			MaxPlayer = obj.GetInt("maxPlayers", 0);
			CountPlayers = obj.GetInt("countPlayers", 0);
			Rounds = SFSObjectWrapper<TournamentRound>.CreateFromArray(obj.GetArray("rounds", new SFSArray()));
			Prizes = new List<Benefit>();
			ISFSArray prizes = obj.GetArray("prizes", new SFSArray());
			for (int i = 0; i < prizes.Size(); i++)
			{
				ISFSObject prize = prizes.GetSFSObject(i);
				Benefit benefit = new Benefit { Type = (Benefit.BenefitType)Enum.Parse(typeof(Benefit.BenefitType), prize.GetString("type", "Coins"), true) };
				benefit.Value = benefit.IsItem() ? (object)new Item(prize.GetObject("item", new SFSObject())) : prize.GetInt("value", 0);
				Prizes.Add(benefit);
			}
		}
	}

	/// <summary>
	/// A round of a tournament: its id, whether it is being played, and its start and end (server time, milliseconds).
	/// </summary>
	public class TournamentRound
	{
		public int Id { get; private set; }
		public bool Active { get; private set; }
		public long Start { get; private set; }
		public long End { get; private set; }

		public TournamentRound(ISFSObject obj)
		{
			Id = obj.GetInt("id", 0);
			Active = obj.GetBool("active");
			Start = obj.GetLong("start", 0L);
			End = obj.GetLong("end", 0L);
		}
	}

	/// <summary>
	/// A game (duel) of a round and its players.
	/// </summary>
	public class TournamentGame
	{
		public List<TournamentPlayer> Players { get; private set; }

		public TournamentGame(ISFSObject obj)
		{
			Players = SFSObjectWrapper<TournamentPlayer>.CreateFromArray(obj.GetArray("players", new SFSArray()));
		}
	}

	public class TournamentPlayer
	{
		public long IdUser { get; private set; }
		public string Nickname { get; private set; }
		public bool Winner { get; private set; }

		public TournamentPlayer(ISFSObject obj)
		{
			IdUser = obj.GetLong("idUser", 0L);
			Nickname = obj.GetString("nickname", string.Empty);
			Winner = obj.GetBool("winner");
		}
	}
}
