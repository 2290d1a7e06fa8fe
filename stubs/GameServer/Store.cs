// Stands in for the game server's store extension (part of the game server stand-in): "currency.packs" answers
// the packs handed to it for the requested currency type, with the request's payment method and zone.
using System;
using System.Collections.Generic;
using Sfs2X.Entities.Data;

namespace GameServer
{
	public partial class Server
	{
		// The packs on sale, each with its "currencyType" and the pack's own data.
		public readonly List<ISFSObject> CurrencyPacks = new List<ISFSObject>();

		// Adds the store's extension to the zone's handler (after UseLobbyZone).
		public void UseStore()
		{
			Action<SfsUser, string, ISFSObject> other = OnExtension;
			OnExtension = (user, cmd, p) =>
			{
				if (cmd != "currency.packs")
				{
					if (other != null) other(user, cmd, p);
					return;
				}
				var answer = new SFSObject();
				var packs = new SFSArray();
				foreach (ISFSObject pack in CurrencyPacks)
					if (pack.GetInt("currencyType") == p.GetInt("currencyType")) packs.AddSFSObject(pack);
				answer.PutSFSArray("cp", packs);
				foreach (string key in new[] { "pm", "zone" })
					if (p.ContainsKey(key)) answer.PutUtfString(key, p.GetUtfString(key));
				Push(user, "currency.packs", answer);
			};
		}
	}
}
