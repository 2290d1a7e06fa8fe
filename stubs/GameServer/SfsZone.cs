// Stands in for the game's SmartFoxServer zone (part of the game server stand-in): connections from the Sfs2X
// client stand-in over loopback TCP, one JSON message a line; login, rooms, extension requests, pushes.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Sfs2X.Core;
using Sfs2X.Entities.Data;

namespace GameServer
{
	public partial class Server
	{
		internal class Connection
		{
			public TcpClient Client;
			public StreamWriter Writer;
			public SfsUser User;
		}

		private readonly List<Connection> connections = new List<Connection>();
		private readonly List<SfsUser> users = new List<SfsUser>();
		private readonly List<SfsRoom> rooms = new List<SfsRoom>();
		private TcpListener sfs;
		private int lastId;

		// Login handler: (user with the requested name and zone, password, login params) -> the login data for the
		// LOGIN event. It may rename the user, and refuses by throwing LoginRefused. None set: any user is accepted.
		public Func<SfsUser, string, ISFSObject, ISFSObject> OnLogin { get; set; }

		// Called once the user has had its LOGIN event (e.g. to push events or put the user in a room).
		public Action<SfsUser> OnLoggedIn { get; set; }

		// Extension handler: (user, cmd, params) for each ExtensionRequest of a logged-in user.
		public Action<SfsUser, string, ISFSObject> OnExtension { get; set; }

		public List<SfsUser> Users { get { lock (sync) return new List<SfsUser>(users); } }

		public SfsUser GetUser(string name)
		{
			lock (sync) return users.Find(u => u.Name == name);
		}

		// Sends an extension response (EXTENSION_RESPONSE with cmd and params) to the user.
		public void Push(SfsUser user, string cmd, ISFSObject parameters)
		{
			var p = new SFSObject();
			p.PutUtfString("cmd", cmd);
			p.PutSFSObject("params", parameters);
			if (user.Room != null) p.PutInt("sourceRoom", user.Room.Id);
			Send(user.connection, SFSEvent.EXTENSION_RESPONSE, p, null);
		}

		// Sends an event of any type to the user; the event's Params are the values of the given object.
		public void PushEvent(SfsUser user, string eventType, ISFSObject parameters)
		{
			Send(user.connection, eventType, parameters, null);
		}

		// Puts the user in the room of that name (made if there is none, a game room if isGame); the client gets ROOM_JOIN.
		public void JoinRoom(SfsUser user, string roomName, bool isGame = false)
		{
			lock (sync)
			{
				SfsRoom room = rooms.Find(r => r.Name == roomName);
				if (room == null)
				{
					room = new SfsRoom(++lastId, roomName) { IsGame = isGame };
					rooms.Add(room);
				}
				Join(user, room);
			}
		}

		// Closes the user's connection, as a server kick or a network loss; the client gets CONNECTION_LOST.
		public void Disconnect(SfsUser user)
		{
			user.connection.Client.Close();
		}

		private void StartSfs()
		{
			sfs = new TcpListener(IPAddress.Loopback, SfsPort);
			sfs.Start();
			SfsPort = ((IPEndPoint)sfs.LocalEndpoint).Port;
			StartThread(AcceptLoop);
		}

		private void StopSfs()
		{
			sfs.Stop();
			lock (sync) foreach (Connection c in connections) c.Client.Close();
		}

		private void AcceptLoop()
		{
			while (true)
			{
				TcpClient client;
				try
				{
					client = sfs.AcceptTcpClient();
				}
				catch (Exception)
				{
					return;
				}
				var conn = new Connection { Client = client, Writer = new StreamWriter(client.GetStream(), new UTF8Encoding(false)) { AutoFlush = true } };
				lock (sync) connections.Add(conn);
				StartThread(() => ReadLoop(conn));
			}
		}

		private void ReadLoop(Connection conn)
		{
			try
			{
				var reader = new StreamReader(conn.Client.GetStream(), new UTF8Encoding(false));
				string line;
				while ((line = reader.ReadLine()) != null)
				{
					JObject msg = JObject.Parse(line);
					try
					{
						lock (sync) Handle(conn, msg);
					}
					catch (Exception e)
					{
						// A faulty handler is reported and the connection goes on, as an extension's error on a real server.
						Console.Error.WriteLine("GameServer: " + e);
					}
				}
			}
			catch (IOException)
			{
			}
			catch (ObjectDisposedException)
			{
			}
			conn.Client.Close();
			lock (sync)
			{
				connections.Remove(conn);
				if (conn.User != null) Leave(conn.User);
			}
		}

		private void Handle(Connection conn, JObject msg)
		{
			switch ((string)msg["r"])
			{
				case "login":
					var user = new SfsUser(++lastId, (string)msg["user"], (string)msg["zone"]);
					var loginParams = (ISFSObject)SFSData.FromTyped(msg["params"]).Data;
					ISFSObject data;
					try
					{
						data = OnLogin != null ? OnLogin(user, (string)msg["pass"], loginParams) : new SFSObject();
					}
					catch (LoginRefused e)
					{
						var err = new SFSObject();
						err.PutShort("errorCode", e.Code);
						err.PutUtfString("errorMessage", e.Message);
						Send(conn, SFSEvent.LOGIN_ERROR, err, null);
						return;
					}
					user.connection = conn;
					conn.User = user;
					users.Add(user);
					var p = new SFSObject();
					p.PutUtfString("zone", user.Zone);
					p.PutSFSObject("data", data ?? new SFSObject());
					Send(conn, SFSEvent.LOGIN, p, null);
					if (OnLoggedIn != null) OnLoggedIn(user);
					break;
				case "logout":
					if (conn.User == null) return;
					Leave(conn.User);
					var q = new SFSObject();
					q.PutUtfString("zoneName", conn.User.Zone);
					conn.User = null;
					Send(conn, SFSEvent.LOGOUT, q, null);
					break;
				case "ext":
					if (conn.User != null && OnExtension != null)
						OnExtension(conn.User, (string)msg["cmd"], (ISFSObject)SFSData.FromTyped(msg["params"]).Data);
					break;
			}
		}

		private void Join(SfsUser user, SfsRoom room)
		{
			if (user.Room != null) user.Room.Users.Remove(user);
			user.Room = room;
			room.Users.Add(user);
			var roomInfo = new JObject { { "id", room.Id }, { "isGame", room.IsGame } };
			if (room.Variables != null) roomInfo["vars"] = SFSData.ToTyped(new SFSDataWrapper(SFSDataType.SFS_OBJECT, room.Variables));
			Send(user.connection, SFSEvent.ROOM_JOIN, new SFSObject(), new JObject { { "room", roomInfo } });
		}

		private void Leave(SfsUser user)
		{
			if (user.Room != null) user.Room.Users.Remove(user);
			user.Room = null;
			users.Remove(user);
		}

		private void Send(Connection conn, string eventType, ISFSObject parameters, JObject extra)
		{
			var msg = new JObject { { "e", eventType }, { "p", SFSData.ToTyped(new SFSDataWrapper(SFSDataType.SFS_OBJECT, parameters)) } };
			if (extra != null) msg.Merge(extra);
			lock (sync)
			{
				try
				{
					conn.Writer.Write(msg.ToString(Formatting.None) + "\n");
				}
				catch (IOException)
				{
				}
				catch (ObjectDisposedException)
				{
				}
			}
		}
	}
}
