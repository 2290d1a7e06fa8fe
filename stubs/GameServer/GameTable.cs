// Stands in for the game server's Parchis table extension (part of the game server stand-in). It plays no rules: it
// pushes the player status, the steps (packed from the fields handed to it) and the game over it is given, tells a
// player that the server plays for them (manual absent), answers a tip to the stewardess ("palomas.tips") with the
// currency taken ("currency.delete", its global "palomas_tip_price"), and keeps the table requests the players send;
// it answers double or nothing with the prize and the result handed to it.
using System;
using System.Collections.Generic;
using Sfs2X.Entities.Data;
using Sfs2X.Util;

namespace GameServer
{
	public partial class Server
	{
		private static readonly string[] tableRequests = { "o.s", "game.manualAbsent", "game.repeat", "room.exit", "palomas.tips", "doubleOrNothing.status", "doubleOrNothing.execute" };
		private readonly List<KeyValuePair<string, ISFSObject>> tableRequestsReceived = new List<KeyValuePair<string, ISFSObject>>();

		// The table requests received, in order: (cmd, params); o.s carries the move [step, pawn, die] in "m"
		public List<KeyValuePair<string, ISFSObject>> TableRequests
		{
			get { lock (sync) return new List<KeyValuePair<string, ISFSObject>>(tableRequestsReceived); }
		}

		// Double or nothing: the prize offered ("nextWinl" of both answers, 0 offers none) and what a play gives ("result", "winl")
		public long DoubleOrNothingOffer;
		public bool DoubleOrNothingWon;
		public long DoubleOrNothingWin;

		// Adds the table's extension to the zone's handler (after UseLobbyZone); leaving the room goes back to the lobby.
		public void UseGameTable()
		{
			Action<SfsUser, string, ISFSObject> other = OnExtension;
			OnExtension = (user, cmd, p) =>
			{
				if (Array.IndexOf(tableRequests, cmd) < 0)
				{
					if (other != null) other(user, cmd, p);
					return;
				}
				tableRequestsReceived.Add(new KeyValuePair<string, ISFSObject>(cmd, p));
				if (cmd == "room.exit") JoinRoom(user, LOBBY_ROOM);
				else if (cmd == "palomas.tips")
				{
					var taken = new SFSObject();
					taken.PutUtfString("reason", "tipsStewardess");
					taken.PutLong("amount", Convert.ToInt64(Data.GlobalProperties["palomas_tip_price"]));
					Push(user, "currency.delete", taken);
				}
				else if (cmd.StartsWith("doubleOrNothing."))
				{
					var answer = new SFSObject();
					if (cmd == "doubleOrNothing.execute")
					{
						answer.PutBool("result", DoubleOrNothingWon);
						answer.PutLong("winl", DoubleOrNothingWin);
					}
					answer.PutLong("nextWinl", DoubleOrNothingOffer);
					Push(user, cmd, answer);
				}
			};
		}

		// Puts the user in the game room of that name (made with the variables if there is none); the client gets ROOM_JOIN
		public void JoinGameRoom(SfsUser user, string roomName, ISFSObject variables)
		{
			lock (sync)
			{
				SfsRoom room = rooms.Find(r => r.Name == roomName);
				if (room == null)
				{
					room = new SfsRoom(++lastId, roomName) { IsGame = true, Variables = variables };
					rooms.Add(room);
				}
				Join(user, room);
			}
		}

		// The player's seat, the players by seat and the game's last step with the milliseconds it has been on
		public void PushPlayerStatus(SfsUser user, int seat, ISFSArray players, int[] widths, int[] lastStep, long elapsed)
		{
			var p = new SFSObject();
			p.PutInt("pos", seat);
			p.PutSFSArray("players", players);
			var last = new SFSObject();
			last.PutByteArray("s", new ByteArray { Bytes = StepPacker.Pack(widths, lastStep) });
			p.PutSFSObject("ls", last);
			p.PutLong("lst", elapsed);
			Push(user, "player.status", p);
		}

		public void PushStep(SfsUser user, int[] widths, int[] fields)
		{
			var p = new SFSObject();
			p.PutByteArray("s", new ByteArray { Bytes = StepPacker.Pack(widths, fields) });
			Push(user, "p.s", p);
		}

		// The game is over: winner's seat "w" (and "w2", the winner's partner), points "p"
		public void PushGameOver(SfsUser user, ISFSObject result)
		{
			Push(user, "w", result);
		}

		public void PushManualAbsent(SfsUser user)
		{
			var p = new SFSObject();
			p.PutBool("a", true);
			Push(user, "game.manualAbsent", p);
		}
	}
}
