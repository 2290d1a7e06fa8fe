// Stands in for the SmartFoxServer 2X client API (Sfs2X): a request that SmartFox.Send sends to the server.
using Newtonsoft.Json.Linq;

namespace Sfs2X.Requests
{
	public interface IRequest
	{
	}

	public abstract class BaseRequest : IRequest
	{
		// The line sent to the game server stand-in for this request.
		internal abstract JObject Message();
	}
}
