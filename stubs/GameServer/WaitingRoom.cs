// Stands in for the game server's waiting room (part of the game server stand-in): the players handed to it sit at the
// room's free seats and leave them (the room's users get the player status, without a game step); the owner's early
// start asks the other users ("game.start"), one refusal cancels it for all ("game.startcancel"); the owner's partner
// choice seats that player opposite the owner. The requests are kept.
using System;
using System.Collections.Generic;
using Sfs2X.Entities.Data;

namespace GameServer
{
	public partial class Server
	{
		private static readonly string[] waitingRoomRequests = { "game.start", "game.confirm", "game.partner" };
		private readonly List<KeyValuePair<string, ISFSObject>> waitingRoomRequestsReceived = new List<KeyValuePair<string, ISFSObject>>();

		// The waiting room requests received, in order: (cmd, params)
		public List<KeyValuePair<string, ISFSObject>> WaitingRoomRequests
		{
			get { lock (sync) return new List<KeyValuePair<string, ISFSObject>>(waitingRoomRequestsReceived); }
		}

		// The seats of each game room: the variables of the player on it ("id", "idUser", "nick", ...), null when empty
		private readonly Dictionary<string, ISFSObject[]> roomSeats = new Dictionary<string, ISFSObject[]>();
		private readonly Dictionary<SfsUser, ISFSObject> seatedUsers = new Dictionary<SfsUser, ISFSObject>();

		// Seats the player at the first free seat of the room (of that many seats); the user, if given, is that player
		public void SitDown(string roomName, int seats, ISFSObject player, SfsUser user = null)
		{
			lock (sync)
			{
				ISFSObject[] room;
				if (!roomSeats.TryGetValue(roomName, out room)) roomSeats[roomName] = room = new ISFSObject[seats];
				room[Array.IndexOf(room, null)] = player;
				if (user != null) seatedUsers[user] = player;
				PushSeats(roomName);
			}
		}

		// The player of that TalsaVik id leaves the room's seat
		public void StandUp(string roomName, long talsavikId)
		{
			lock (sync)
			{
				ISFSObject[] room = roomSeats[roomName];
				room[Array.FindIndex(room, s => s != null && s.GetLong("idUser") == talsavikId)] = null;
				PushSeats(roomName);
			}
		}

		// Each user of the room gets its seat "pos" and the seats' players "players" (an empty seat's "id" is -1), each with its seat "z"
		private void PushSeats(string roomName)
		{
			ISFSObject[] room = roomSeats[roomName];
			var players = new SFSArray();
			for (int i = 0; i < room.Length; i++)
			{
				ISFSObject seat = room[i] ?? new SFSObject();
				if (room[i] == null) seat.PutInt("id", -1);
				seat.PutInt("z", i);
				players.AddSFSObject(seat);
			}
			foreach (KeyValuePair<SfsUser, ISFSObject> seated in seatedUsers)
			{
				if (seated.Key.Room == null || seated.Key.Room.Name != roomName) continue;
				var status = new SFSObject();
				status.PutInt("pos", Array.IndexOf(room, seated.Value));
				status.PutSFSArray("players", players);
				Push(seated.Key, "player.status", status);
			}
		}

		// Adds the waiting room's requests to the zone's extension handler
		public void UseWaitingRoom()
		{
			Action<SfsUser, string, ISFSObject> other = OnExtension;
			OnExtension = (user, cmd, p) =>
			{
				ISFSObject seated;
				if (cmd == "room.exit" && user.Room != null && seatedUsers.TryGetValue(user, out seated))
				{
					seatedUsers.Remove(user);
					StandUp(user.Room.Name, seated.GetLong("idUser"));
				}
				if (Array.IndexOf(waitingRoomRequests, cmd) < 0)
				{
					if (other != null) other(user, cmd, p);
					return;
				}
				waitingRoomRequestsReceived.Add(new KeyValuePair<string, ISFSObject>(cmd, p));
				if (user.Room == null) return;
				if (cmd == "game.start")
				{
					foreach (SfsUser u in user.Room.Users)
						if (u != user) Push(u, "game.start", new SFSObject());
				}
				else if (cmd == "game.confirm" && !p.GetBool("accept"))
				{
					foreach (SfsUser u in user.Room.Users)
						Push(u, "game.startcancel", new SFSObject());
				}
				else if (cmd == "game.partner" && seatedUsers.TryGetValue(user, out seated))
				{
					ISFSObject[] room = roomSeats[user.Room.Name];
					int opposite = (Array.IndexOf(room, seated) + 2) % room.Length;
					int chosen = Array.FindIndex(room, s => s != null && s.GetLong("idUser") == p.GetLong("tid"));
					ISFSObject partner = room[chosen];
					room[chosen] = room[opposite];
					room[opposite] = partner;
					PushSeats(user.Room.Name);
				}
			};
		}
	}
}
