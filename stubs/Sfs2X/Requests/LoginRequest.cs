// Stands in for the SmartFoxServer 2X client API (Sfs2X): login into a zone with user name, password and parameters.
using Newtonsoft.Json.Linq;
using Sfs2X.Entities.Data;

namespace Sfs2X.Requests
{
	public class LoginRequest : BaseRequest
	{
		private readonly string userName;
		private readonly string password;
		private readonly string zoneName;
		private readonly ISFSObject parameters;

		public LoginRequest(string userName, string password = "", string zoneName = null, ISFSObject parameters = null)
		{
			this.userName = userName;
			this.password = password;
			this.zoneName = zoneName;
			this.parameters = parameters;
		}

		internal override JObject Message()
		{
			return new JObject
			{
				{ "r", "login" },
				{ "user", userName },
				{ "pass", password },
				{ "zone", zoneName },
				{ "params", SFSData.ToTyped(new SFSDataWrapper(SFSDataType.SFS_OBJECT, parameters ?? new SFSObject())) }
			};
		}
	}
}
