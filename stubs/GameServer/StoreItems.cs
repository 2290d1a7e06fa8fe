// Stands in for the game server's store of items (part of the game server stand-in): "store.itemsByEquipmentType"
// answers the items handed to it of the requested equipment type.
using System;
using System.Collections.Generic;
using Sfs2X.Entities.Data;

namespace GameServer
{
	public partial class Server
	{
		// The items on sale, each with its "equipmentType" and the item's own data.
		public readonly List<ISFSObject> StoreItems = new List<ISFSObject>();

		// Adds the item store's extension to the zone's handler (after UseLobbyZone).
		public void UseStoreItems()
		{
			Action<SfsUser, string, ISFSObject> other = OnExtension;
			OnExtension = (user, cmd, p) =>
			{
				if (cmd != "store.itemsByEquipmentType")
				{
					if (other != null) other(user, cmd, p);
					return;
				}
				var items = new SFSArray();
				foreach (ISFSObject item in StoreItems)
					if (item.GetUtfString("equipmentType") == p.GetUtfString("equipmentType")) items.AddSFSObject(item);
				var answer = new SFSObject();
				answer.PutSFSArray("items", items);
				Push(user, cmd, answer);
			};
		}
	}
}
