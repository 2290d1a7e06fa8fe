using System.Collections;
using TaldaRio.Extensions;

namespace TaldaRio
{
	/// <summary>
	/// The player of this client.
	/// </summary>
	public class Player
	{
		public UserVariables UserVariables = new UserVariables(new Hashtable());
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
