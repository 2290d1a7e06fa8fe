// Stands in for the SmartFoxServer 2X client API (Sfs2X): a variable of a room, as the server reported it on joining.
using System;
using Sfs2X.Entities.Data;

namespace Sfs2X.Entities.Variables
{
	public class RoomVariable
	{
		private readonly ISFSObject variables;

		public RoomVariable(string name, ISFSObject variables)
		{
			Name = name;
			this.variables = variables;
		}

		public string Name { get; private set; }

		public bool GetBoolValue() { return variables.GetBool(Name); }
		public int GetIntValue() { return variables.GetInt(Name); }
		public double GetDoubleValue() { return Convert.ToDouble(((SFSObject)variables).GetData(Name).Data); }
		public ISFSObject GetSFSObjectValue() { return ((SFSObject)variables).GetSFSObject(Name); }
	}
}
