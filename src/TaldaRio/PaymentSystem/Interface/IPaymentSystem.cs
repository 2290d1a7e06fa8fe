using System;
using TaldaRio.StoreProduct.Interface;

namespace TaldaRio.PaymentSystem.Interface
{
	/// <summary>
	/// A way to pay for the products of the store.
	/// </summary>
	public interface IPaymentSystem<TPaymentSystem, TProduct>
		where TPaymentSystem : IPaymentSystem<TPaymentSystem, TProduct>
		where TProduct : IProduct<TPaymentSystem, TProduct>
	{
		// Asks the player to pay for the product; onDone gets whether it was paid
		void Pay(TProduct product, Action<bool> onDone);
	}
}

namespace TaldaRio.StoreProduct.Interface
{
	/// <summary>
	/// A product that the payment system sells.
	/// </summary>
	public interface IProduct<TPaymentSystem, TProduct>
	{
		string Sku { get; }
	}
}
