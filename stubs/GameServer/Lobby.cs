// Stands in for the game's lobby extension (part of the game server stand-in): login data of new players, the
// lobby pong, play now, invitations, lobby users, friends, ranking and campaigns, answered from Lobby's data.
using System.Collections.Generic;
using Sfs2X.Entities.Data;

namespace GameServer
{
	// What the lobby knows, as a test or a run hands it over.
	public class LobbyData
	{
		// Users that log in for the first time, the coins they start with, users asked to rate the game
		public readonly HashSet<string> NewPlayers = new HashSet<string>();
		public int InitialCoins;
		public readonly HashSet<string> RatePopup = new HashSet<string>();
		// Rows of "lobby.listUsers" (ud), of a user's friends (fl) and of the ranking (rt; null: out of service)
		public readonly SFSArray Users = new SFSArray();
		public readonly Dictionary<string, SFSArray> Friends = new Dictionary<string, SFSArray>();
		public SFSArray Ranking;
		// The campaigns pushed on client ready ("z" zone, "t" text)
		public readonly SFSArray Campaigns = new SFSArray();
	}

	public partial class Server
	{
		public LobbyData Lobby = new LobbyData();

		private int lastGame;

		private void AddLobbyLoginData(string name, SFSObject data)
		{
			data.PutBool("newPlayer", Lobby.NewPlayers.Contains(name));
			data.PutInt("initialCoins", Lobby.InitialCoins);
			data.PutBool("ratePopup", Lobby.RatePopup.Contains(name));
		}

		// The lobby's answer to its pong: players online and games being played
		public void PushLobbyPong(SfsUser user)
		{
			var p = new SFSObject();
			lock (sync)
			{
				p.PutInt("players", users.Count);
				p.PutInt("games", rooms.FindAll(r => r.IsGame && r.Users.Count > 0).Count);
			}
			Push(user, "lobby.pong", p);
		}

		private void LobbyRequest(SfsUser user, string cmd, ISFSObject p)
		{
			var answer = new SFSObject();
			switch (cmd)
			{
				case "lobby.clientready":
					answer.PutSFSArray("c", Lobby.Campaigns);
					Push(user, "campaign.list", answer);
					SFSArray friends;
					if (Lobby.Friends.TryGetValue(user.Name, out friends))
						Push(user, "friends.matchList", FriendList(friends));
					JoinRoom(user, LOBBY_ROOM);
					PushLobbyPong(user);
					break;
				case "lobby.playnow":
					JoinRoom(user, "game" + ++lastGame, true);
					user.Room.Settings = p;
					break;
				case "room.invite":
					SfsUser invited = GetUser(p.GetUtfString("nick"));
					if (invited == null) return;
					answer.PutUtfString("inviter", user.Name);
					answer.PutLong("coinsl", p.ContainsKey("coinsl") ? p.GetLong("coinsl") : 0);
					answer.PutInt("players", p.ContainsKey("players") ? p.GetInt("players") : 2);
					Push(invited, "room.invite", answer);
					break;
				case "room.inviteResponse":
					SfsUser inviter = GetUser(p.GetUtfString("inviter"));
					if (inviter == null) return;
					answer.PutUtfString("nick", user.Name);
					answer.PutBool("accept", p.GetBool("accept"));
					Push(inviter, "room.inviteResponse", answer);
					if (p.GetBool("accept") && inviter.Room != null && inviter.Room.IsGame)
						JoinRoom(user, inviter.Room.Name);
					break;
				case "lobby.listUsers":
					answer.PutSFSArray("ud", Lobby.Users);
					Push(user, cmd, answer);
					break;
				case "friends.matchList":
					Push(user, cmd, FriendList(Lobby.Friends.ContainsKey(user.Name) ? Lobby.Friends[user.Name] : new SFSArray()));
					break;
				case "ranking.ranking":
					if (Lobby.Ranking != null) answer.PutSFSArray("rt", Lobby.Ranking);
					Push(user, cmd, answer);
					break;
			}
		}

		private static SFSObject FriendList(SFSArray rows)
		{
			var p = new SFSObject();
			p.PutSFSArray("fl", rows);
			return p;
		}
	}
}
