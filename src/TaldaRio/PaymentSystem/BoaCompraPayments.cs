/*
 * Pays for the server's currency packs through BoaCompra: CurrencyPack reads the payment id and
 * price label from the pack object the server sent, and Pay passes that id to Billing with the
 * BoaCompra channel.
 */
using System;
using Sfs2X.Entities.Data;
using TaldaRio.Extensions;
using TaldaRio.PaymentSystem.Interface;
using TaldaRio.StoreProduct.Interface;
using UnityEngine.Purchasing;

namespace TaldaRio
{
	/// <summary>
	/// Payments through BoaCompra, for the currency packs the server sells there.
	/// </summary>
	public class BoaCompraPayments : PersistentSingleton<BoaCompraPayments, HideInHierarchy>, IPaymentSystem<BoaCompraPayments, BoaCompraPayments.CurrencyPack>
	{
		/// <summary>
		/// Nested, so it stays distinct from TaldaRio.CurrencyPack, which reads the same paymentUid
		/// key.
		/// </summary>
		public class CurrencyPack : IProduct<BoaCompraPayments, CurrencyPack>
		{
			private readonly ISFSObject pack;

			public CurrencyPack(ISFSObject pack)
			{
				this.pack = pack;
			}

			public string Sku
			{
				get { return pack.GetString("paymentUid", string.Empty); }
			}

			public string FormatPrice
			{
				get { return pack.GetString("price", string.Empty); }
			}
		}

		public void Pay(CurrencyPack product, Action<bool> onDone)
		{
			Billing.Purchase("BOACOMPRA", product.Sku, onDone);
		}
	}
}
