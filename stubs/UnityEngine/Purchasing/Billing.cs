// Stands in for Unity IAP and the billing services behind the game's payments (the platform's store, BoaCompra):
// no store is reached, so every purchase is answered as not paid. Purchases lists what was asked for.
using System;
using System.Collections.Generic;

namespace UnityEngine.Purchasing
{
	public static class Billing
	{
		public static readonly List<string> Purchases = new List<string>();

		public static void Purchase(string store, string productId, Action<bool> onDone)
		{
			Purchases.Add(store + ":" + productId);
			onDone(false);
		}
	}
}
