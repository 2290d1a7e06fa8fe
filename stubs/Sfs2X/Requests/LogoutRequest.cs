// Stands in for the SmartFoxServer 2X client API (Sfs2X): logout from the zone (the connection stays).
using Newtonsoft.Json.Linq;

namespace Sfs2X.Requests
{
	public class LogoutRequest : BaseRequest
	{
		internal override JObject Message()
		{
			return new JObject { { "r", "logout" } };
		}
	}
}
