// Stands in for the game server's waiting room (part of the game server stand-in): the owner's early start asks the
// other players of the room ("game.start"), one refusal cancels it for all ("game.startcancel"); the requests are kept.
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

		// Adds the waiting room's requests to the zone's extension handler
		public void UseWaitingRoom()
		{
			Action<SfsUser, string, ISFSObject> other = OnExtension;
			OnExtension = (user, cmd, p) =>
			{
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
			};
		}
	}
}
