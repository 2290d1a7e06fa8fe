// Stands in for the game host's cross-promotion endpoint (part of the game server stand-in): /home/game/otherGames
// answers the maker's other games handed to it for the requested environment (platform).
using System.Collections.Generic;

namespace GameServer
{
	public partial class Server
	{
		// environment -> the games shown there, each with its "name" and "storeId".
		public readonly Dictionary<string, List<Dictionary<string, object>>> OtherGames = new Dictionary<string, List<Dictionary<string, object>>>();

		private void AddOtherGamesRoutes()
		{
			Route("GET", "/home/game/otherGames", r =>
			{
				List<Dictionary<string, object>> games;
				string environment = Query(r, "environment");
				return Json(environment != null && OtherGames.TryGetValue(environment, out games) ? games : new List<Dictionary<string, object>>());
			});
		}
	}
}
