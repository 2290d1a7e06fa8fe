// Stands in for what the game server answers to the options menu's popups (part of the game server stand-in):
// the game host's /home/game/otherGames, and the zone's "user.profile" and "store.itemsByEquipmentType" requests,
// each answered from the data handed to it.
using System;
using System.Collections.Generic;
using Sfs2X.Entities.Data;

namespace GameServer
{
	public partial class Server
	{
		// environment (platform) -> the maker's other games shown there, each with its "name" and "storeId".
		public readonly Dictionary<string, List<Dictionary<string, object>>> OtherGames = new Dictionary<string, List<Dictionary<string, object>>>();
		// idUser -> the user's profile ("idUser", "nick", "level").
		public readonly Dictionary<long, ISFSObject> Profiles = new Dictionary<long, ISFSObject>();
		// The items on sale, each with its "equipmentType" and the item's own data.
		public readonly List<ISFSObject> StoreItems = new List<ISFSObject>();

		private void AddOtherGamesRoutes()
		{
			Route("GET", "/home/game/otherGames", r =>
			{
				List<Dictionary<string, object>> games;
				string environment = Query(r, "environment");
				return Json(environment != null && OtherGames.TryGetValue(environment, out games) ? games : new List<Dictionary<string, object>>());
			});
		}

		// Adds the profile and item store requests to the zone's handler (after UseLobbyZone).
		public void UseMenuRequests()
		{
			Action<SfsUser, string, ISFSObject> other = OnExtension;
			OnExtension = (user, cmd, p) =>
			{
				ISFSObject profile;
				if (cmd == "user.profile" && Profiles.TryGetValue(p.GetLong("idUser"), out profile))
					Push(user, cmd, profile);
				else if (cmd == "store.itemsByEquipmentType")
				{
					var items = new SFSArray();
					foreach (ISFSObject item in StoreItems)
						if (item.GetUtfString("equipmentType") == p.GetUtfString("equipmentType")) items.AddSFSObject(item);
					var answer = new SFSObject();
					answer.PutSFSArray("items", items);
					Push(user, cmd, answer);
				}
				else if (other != null)
					other(user, cmd, p);
			};
		}
	}
}
