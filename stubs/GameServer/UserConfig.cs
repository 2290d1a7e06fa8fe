// Stands in for the game host's user config API (part of the game server stand-in): the player's prefs, stored by token.
using System.Collections.Generic;

namespace GameServer
{
	public partial class Server
	{
		// talsavikToken -> the prefs JSON last posted for it.
		public readonly Dictionary<string, string> UserPrefs = new Dictionary<string, string>();

		private void AddUserConfigRoutes()
		{
			Route("GET", "/api/user/config/{idVideoGame}/{gameName}", req =>
			{
				string prefs;
				return new HttpResponse(200, UserPrefs.TryGetValue(Token(req), out prefs) ? prefs : "{}");
			});
			Route("POST", "/api/user/config/{idVideoGame}/{gameName}", req =>
			{
				UserPrefs[Token(req)] = req.Body;
				return new HttpResponse(200, req.Body);
			});
		}

		private static string Token(HttpRequest req)
		{
			string token;
			return req.Query.TryGetValue("talsavikToken", out token) ? token : "";
		}
	}
}
