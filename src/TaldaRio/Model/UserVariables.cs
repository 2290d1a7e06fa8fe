using System.Collections.Generic;
using Sfs2X.Entities.Data;

namespace TaldaRio
{
	/// <summary>
	/// A player's variables as the server sends them (its "params"): ids, nickname, benefits and the last economic log.
	/// </summary>
	public class UserVariables
	{
		public int PlayerId { get; private set; }
		public long TalsavikId { get; private set; }
		public string NickName { get; private set; }
		public string EconomicLogType { get; private set; }
		public List<Benefit> Benefits { get; private set; }

		public UserVariables(int playerId)
		{
			PlayerId = playerId;
			Benefits = new List<Benefit>();
		}

		public void UpdateUser(ServerCommand command)
		{
			UpdateUser((ISFSObject)command.SmartFoxEvent.Params["params"]);
		}

		public void UpdateUser(ISFSObject vars)
		{
			if (vars.ContainsKey("id")) PlayerId = vars.GetInt("id");
			if (vars.ContainsKey("tid")) TalsavikId = vars.GetLong("tid");
			if (vars.ContainsKey("nick")) NickName = vars.GetUtfString("nick");
			EconomicLogType = vars.ContainsKey("elt") ? vars.GetUtfString("elt") : null;
			if (vars.ContainsKey("benefits"))
			{
				ISFSArray benefits = vars.GetSFSArray("benefits");
				Benefits = new List<Benefit>();
				for (int i = 0; i < benefits.Size(); i++)
					Benefits.Add(new Benefit(benefits.GetSFSObject(i)));
			}
		}
	}
}
