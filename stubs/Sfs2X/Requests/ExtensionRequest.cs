// Stands in for the SmartFoxServer 2X client API (Sfs2X): a command with parameters for the zone's (or a room's) extension.
using Newtonsoft.Json.Linq;
using Sfs2X.Entities;
using Sfs2X.Entities.Data;

namespace Sfs2X.Requests
{
	public class ExtensionRequest : BaseRequest
	{
		private readonly string extCmd;
		private readonly ISFSObject parameters;
		private readonly Room room;

		public ExtensionRequest(string extCmd, ISFSObject parameters, Room room = null)
		{
			this.extCmd = extCmd;
			this.parameters = parameters;
			this.room = room;
		}

		internal override JObject Message()
		{
			return new JObject
			{
				{ "r", "ext" },
				{ "cmd", extCmd },
				{ "params", SFSData.ToTyped(new SFSDataWrapper(SFSDataType.SFS_OBJECT, parameters ?? new SFSObject())) },
				{ "room", room != null ? room.Id : -1 }
			};
		}
	}
}
