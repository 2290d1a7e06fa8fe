using System.Collections.Generic;
using Sfs2X.Entities.Data;
using TaldaRio.Events;
using TaldaRio.Extensions;
using TaldaRio.PaymentSystem.Interface;
using TaldaRio.StoreProduct.Interface;

namespace TaldaRio
{
	/// <summary>
	/// The proof of a paid purchase.
	/// </summary>
	public class PaymentReceipt
	{
	}

	/// <summary>
	/// The store: the prices of the products the server sells, and the purchases through the payment systems.
	/// It is ready (StoreControllerInitializedEvent) once the server has sent the first packs.
	/// </summary>
	public class StoreController : PersistentSingleton<StoreController, ReuseGameObject>
	{
		public delegate void StorePurchaseCallback(string result, PaymentReceipt receipt);

		private readonly Dictionary<string, string> prices = new Dictionary<string, string>();

		private bool initialized;

		public static bool IsInitialized
		{
			get
			{
				StoreController store = FindObjectOfType<StoreController>();
				return store != null && store.initialized;
			}
		}

		// Takes the prices of the server's currency packs, by their payment id
		public void AddProducts(ISFSArray packs)
		{
			foreach (ISFSObject pack in packs)
			{
				if (pack.ContainsKey("paymentUid"))
				{
					prices[pack.GetUtfString("paymentUid")] = pack.GetString("price", string.Empty);
				}
			}
			if (!initialized)
			{
				initialized = true;
				GlobalEventManager.TriggerEvent(new StoreControllerInitializedEvent());
			}
		}

		public string GetProductPriceLabel(string sku)
		{
			return prices.GetOrDefault(sku, string.Empty);
		}

		// The result is "completed" or "failed"; the notification tells the player (the custom locale keys, if given)
		public void BeginPurchase<TPaymentSystem, TProduct>(TPaymentSystem paySystem, TProduct product, StorePurchaseCallback callback,
			string customCompleteKey, string customFailedKey, bool showNotification)
				where TPaymentSystem : IPaymentSystem<TPaymentSystem, TProduct>
				where TProduct : IProduct<TPaymentSystem, TProduct>
		{
			paySystem.Pay(product, paid =>
			{
				if (showNotification)
				{
					Node.CurrentScene.ShowErrorMessage(paid ? customCompleteKey ?? "Store.PurchaseCompleted" : customFailedKey ?? "Store.PurchaseFailed",
						paid ? PopupError.FeedbackType.Ok : PopupError.FeedbackType.Error);
				}
				if (callback != null)
				{
					callback(paid ? "completed" : "failed", paid ? new PaymentReceipt() : null);
				}
			});
		}
	}
}
