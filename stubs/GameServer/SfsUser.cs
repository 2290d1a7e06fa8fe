// Stands in for the game's SmartFoxServer zone (part of the game server stand-in): its users and rooms, and a login refusal.
using System;
using System.Collections.Generic;
using Sfs2X.Entities.Data;

namespace GameServer
{
	public class SfsUser
	{
		internal Server.Connection connection;

		internal SfsUser(int id, string name, string zone)
		{
			Id = id;
			Name = name;
			Zone = zone;
		}

		public int Id { get; private set; }
		// The login handler may change it; the client gets it in the LOGIN event.
		public string Name { get; set; }
		public string Zone { get; private set; }
		public SfsRoom Room { get; internal set; }
	}

	public class SfsRoom
	{
		// The room's variables, which the client gets on joining (a game room's settings)
		public ISFSObject Variables { get; internal set; }

		internal SfsRoom(int id, string name)
		{
			Id = id;
			Name = name;
			Users = new List<SfsUser>();
		}

		public int Id { get; private set; }
		public string Name { get; private set; }
		public List<SfsUser> Users { get; private set; }
		public bool IsGame { get; internal set; }
		// The request that made a game room (e.g. the mode asked for)
		public ISFSObject Settings { get; internal set; }
	}

	// Thrown by a login handler to refuse the login: the client gets LOGIN_ERROR with this code and message.
	public class LoginRefused : Exception
	{
		public LoginRefused(short code, string message) : base(message)
		{
			Code = code;
		}

		public short Code { get; private set; }
	}
}
