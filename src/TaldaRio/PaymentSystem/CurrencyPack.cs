using System;
using System.Linq;
using Sfs2X.Entities.Data;
using TaldaRio.Extensions;

namespace TaldaRio
{
	/// <summary>
	/// A pack of currency that the server sells.
	/// </summary>
	public class CurrencyPack
	{
		// The zone of the request, so that its answer opens no store
		private const string ZONE = "CurrencyPack";

		public string Sku { get; private set; }

		public int BenefitAmount { get; private set; }

		private CurrencyPack(ISFSObject pack)
		{
			Sku = pack.GetString("paymentUid", string.Empty);
			BenefitAmount = pack.GetInt("amount", 0);
		}

		// Asks the server for the coin packs; the store takes their prices
		public static void GetCoinsCurrencyPacksFromServer(Action<bool, CurrencyPack[]> callback)
		{
			object listener = new object();
			GameClient client = GameClient.Instance;
			client.RegisterServerListener(listener, "currency.packs", command =>
			{
				ISFSObject answer = (ISFSObject)command.SmartFoxEvent.Params["params"];
				if (answer.GetString("zone", null) != ZONE)
				{
					return;
				}
				client.UnregisterServerListener(listener, "currency.packs");
				ISFSArray packs = answer.GetArray("cp", null);
				if (packs != null)
				{
					StoreController.Instance.AddProducts(packs);
				}
				callback(packs != null && packs.Size() > 0, packs == null ? null : packs.Cast<ISFSObject>().Select(p => new CurrencyPack(p)).ToArray());
			});
			client.RequestCurrencyPacks(CurrencyType.Coins, null, null, ZONE);
		}
	}
}
