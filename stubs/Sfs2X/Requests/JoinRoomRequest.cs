// Stands in for the SmartFoxServer 2X client API (Sfs2X): join an existing room by name (string) or id (int).
using Newtonsoft.Json.Linq;

namespace Sfs2X.Requests
{
	public class JoinRoomRequest : BaseRequest
	{
		private readonly object id;

		public JoinRoomRequest(object id)
		{
			this.id = id;
		}

		internal override JObject Message(SmartFox sfs)
		{
			return new JObject { { "r", "join" }, { "room", JToken.FromObject(id) } };
		}
	}
}
