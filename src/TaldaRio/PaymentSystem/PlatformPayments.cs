/*
 * Pays through the device platform's store: a GenericProduct carries only a SKU, its price label
 * comes from the prices StoreController took from the server's packs, and Pay passes the SKU to
 * Billing with the platform channel.
 */
using System;
using TaldaRio.PaymentSystem.Interface;
using TaldaRio.StoreProduct.Interface;
using UnityEngine.Purchasing;

namespace TaldaRio
{
	/// <summary>
	/// Payments through the store of the device's platform (Google Play, iTunes).
	/// </summary>
	public class PlatformPayments : PersistentSingleton<PlatformPayments, HideInHierarchy>, IPaymentSystem<PlatformPayments, PlatformPayments.GenericProduct>
	{
		public class GenericProduct : IProduct<PlatformPayments, GenericProduct>
		{
			public readonly string sku;

			public GenericProduct(string sku)
			{
				this.sku = sku;
			}

			public string Sku
			{
				get { return sku; }
			}
		}

		public string GetProductPriceLabel(GenericProduct product)
		{
			// Empty until StoreController.AddProducts has received a pack whose paymentUid is this
			// SKU.
			return StoreController.Instance.GetProductPriceLabel(product.sku);
		}

		public void Pay(GenericProduct product, Action<bool> onDone)
		{
			Billing.Purchase("PLATFORM", product.sku, onDone);
		}
	}
}
