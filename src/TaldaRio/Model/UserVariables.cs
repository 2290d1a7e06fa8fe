using System;
using System.Collections;
using System.Collections.Generic;
using Sfs2X.Entities.Data;
using TaldaRio.Extensions;

namespace TaldaRio
{
	/// <summary>
	/// The player of this client: the variables, and the friends the server listed last.
	/// </summary>
	public class Player
	{
		public UserVariables UserVariables = new UserVariables(new Hashtable());

		public List<Friend> Friends = new List<Friend>();

		public event Action OnFriendsUpdated;

		public void SetFriends(List<Friend> friends)
		{
			Friends = friends;
			if (OnFriendsUpdated != null)
				OnFriendsUpdated();
		}
	}

	/// <summary>
	/// The variables the zone keeps for a user: ids ("id" the player's in the room, "idUser" the TalsaVik one), "nick",
	/// "country", the last economic log "elt" and the benefits bought in the store ("benefits"); at a game room the seat
	/// "z", the "level", the games played "gp" and won "gw", the achievements won "aw" of "at".
	/// </summary>
	public class UserVariables
	{
		private readonly Hashtable vars;

		public UserVariables(IDictionary vars)
		{
			this.vars = new Hashtable(vars);
			Benefits = new List<Benefit>();
		}

		public UserVariables(int playerId) : this(new Hashtable { { "id", playerId } })
		{
		}

		public int PlayerId
		{
			get { return vars.Get("id", 0); }
		}

		public long TalsavikId
		{
			get { return vars.Get("idUser", 0L); }
		}

		public string NickName
		{
			get { return vars.Get("nick", (string)null); }
		}

		public string Country
		{
			get { return vars.Get("country", string.Empty); }
		}

		public string EconomicLogType
		{
			get { return vars.Get("elt", (string)null); }
		}

		public List<Benefit> Benefits { get; private set; }

		public int Z
		{
			get { return vars.Get("z", 0); }
		}

		public int Level
		{
			get { return vars.Get("level", 0); }
		}

		public int GamesPlayed
		{
			get { return vars.Get("gp", 0); }
		}

		public int GamesWon
		{
			get { return vars.Get("gw", 0); }
		}

		public int AchievementsWon
		{
			get { return vars.Get("aw", 0); }
		}

		public int AchievementsTotal
		{
			get { return vars.Get("at", 0); }
		}

		// No player: the empty seat z (its player id is -1)
		public void EmptyUser(int z)
		{
			vars.Clear();
			vars["id"] = -1;
			vars["z"] = z;
		}

		// The A/B tests split the players by the parity of their id
		public bool TestABIsPlayerA()
		{
			return TalsavikId % 2 == 0;
		}

		public void UpdateUser(ServerCommand command)
		{
			UpdateUser((ISFSObject)command.SmartFoxEvent.Params["params"]);
		}

		public void UpdateUser(ISFSObject update)
		{
			vars.Remove("elt");
			foreach (string key in update.GetKeys())
			{
				vars[key] = update.GetData(key).Data;
			}
			if (update.ContainsKey("benefits"))
			{
				ISFSArray benefits = update.GetSFSArray("benefits");
				Benefits = new List<Benefit>();
				for (int i = 0; i < benefits.Size(); i++)
				{
					Benefits.Add(new Benefit(benefits.GetSFSObject(i)));
				}
			}
		}
	}
}
