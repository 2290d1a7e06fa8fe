/*
 * Adds an extension method that lets a payment system start a purchase of one of its products by
 * passing every argument unchanged to the StoreController singleton.
 */
using TaldaRio.PaymentSystem.Interface;
using TaldaRio.StoreProduct.Interface;

namespace TaldaRio
{
    public static class PaymentSystemExt
    {
        /// <summary>
        /// The constraints require the product to belong to the same payment system type, so a
        /// product can only be bought through its matching system.
        /// </summary>
        public static void BeginPurchase<TPaymentSystem, TProduct>(this TPaymentSystem paySystem, TProduct product,
            StoreController.StorePurchaseCallback callback = null, string customCompleteKey = null, string customFailedKey = null, bool showNotification = true)
                where TPaymentSystem : IPaymentSystem<TPaymentSystem, TProduct>
                where TProduct : IProduct<TPaymentSystem, TProduct>
        {
            StoreController.Instance.BeginPurchase<TPaymentSystem, TProduct>(paySystem, product, callback, customCompleteKey, customFailedKey, showNotification);
        }
    }
}
