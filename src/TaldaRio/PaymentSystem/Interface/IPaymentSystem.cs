namespace TaldaRio.PaymentSystem.Interface
{
    /// <summary>
    /// A payment system selling products of type TProduct (the constraint of PaymentSystemExt.BeginPurchase).
    /// </summary>
    public interface IPaymentSystem<TPaymentSystem, TProduct>
    {
    }
}
