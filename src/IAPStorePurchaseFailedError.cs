/// <summary>
/// Reasons an in-app purchase can fail, from a store that did not load to a cancelled or declined
/// payment.
/// </summary>
public enum IAPStorePurchaseFailedError
{
    StoreLoadingError,
    PurchasingUnavailable,
    ExistingPurchasePending,
    ProductUnavailable,
    SignatureInvalid,
    UserCancelled,
    PaymentDeclined
}
