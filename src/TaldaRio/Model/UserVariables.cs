using System;
using System.Collections;
using System.Collections.Generic;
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
	/// The variables the zone keeps for a user.
	/// </summary>
	public class UserVariables
	{
		private readonly Hashtable vars;

		public UserVariables(IDictionary vars)
		{
			this.vars = new Hashtable(vars);
		}

		public long TalsavikId
		{
			get { return vars.Get("idUser", 0L); }
		}

		public string Country
		{
			get { return vars.Get("country", string.Empty); }
		}

		// The A/B tests split the players by the parity of their id
		public bool TestABIsPlayerA()
		{
			return TalsavikId % 2 == 0;
		}
	}
}
