/// <summary>
/// Why the store cannot sell (None when it can).
/// </summary>
public enum IAPStoreError
{
    None,
    StoreInitializing,
    ProductsNotLoaded,
    PurchasingUnavailable
}
