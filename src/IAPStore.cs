using System;
using System.Collections.Generic;
using IXBERO.Storage;
using UnityEngine;

/// <summary>
/// The in-app store, a stand-in for the platform's store. It sells the products it was
/// initialised with; a purchase answers unpaid (cancelled by the user) unless a test has set
/// PayForTests. A paid purchase stays stored as unconsumed until the game marks it consumed, so
/// one paid just before a crash is still handed out on the next start.
/// </summary>
public class IAPStore<T> where T : QUAMEZAStoreProduct
{
    private const string StorageKey = "IAPStore";
    private const string UnconsumedKey = "UnconsumedPurchases";
    private const string ProductIdKey = "productId";
    private const string TransactionIdKey = "transactionId";

    /// <summary>
    /// Set by a test to make InitiatePurchase report a payment.
    /// </summary>
    public static bool PayForTests;

    private readonly List<T> _products = new List<T>();
    private readonly List<Purchase<T>> _unconsumed = new List<Purchase<T>>();

    public event Action InitializedEvent;
    public event Action<Purchase<T>> PurchaseSuccessEvent;
    public event Action<T, IAPStorePurchaseFailedError> PurchaseFailedEvent;
    public event Action<T> PurchaseDeferredEvent;

    public IAPStore()
    {
        LoadingError = IAPStoreError.StoreInitializing;
    }

    public IAPStoreError LoadingError { get; private set; }

    public Purchase<T>[] UnconsumedPurchases
    {
        get { return _unconsumed.ToArray(); }
    }

    /// <summary>
    /// Takes the products on sale and the purchases still unconsumed from storage.
    /// </summary>
    public void Initialize(IEnumerable<T> products)
    {
        _products.Clear();
        _products.AddRange(products);

        _unconsumed.Clear();
        foreach (object stored in StoredPurchases)
        {
            var dict = stored as Dictionary<string, object>;
            if (dict == null)
            {
                continue;
            }
            T product = FindProduct(dict.GetValueOrDefault(ProductIdKey) as string);
            if (product != null)
            {
                _unconsumed.Add(new Purchase<T>(product, dict.GetValueOrDefault(TransactionIdKey) as string));
            }
        }

        LoadingError = _products.Count > 0 ? IAPStoreError.None : IAPStoreError.ProductsNotLoaded;
        if (InitializedEvent != null)
        {
            InitializedEvent();
        }
    }

    public IEnumerable<T> GetProducts(Predicate<T> match)
    {
        return _products.FindAll(match);
    }

    public void InitiatePurchase(T product)
    {
        if (LoadingError != IAPStoreError.None)
        {
            FirePurchaseFailed(product, IAPStorePurchaseFailedError.StoreLoadingError);
            return;
        }
        if (product == null || !_products.Contains(product))
        {
            FirePurchaseFailed(product, IAPStorePurchaseFailedError.ProductUnavailable);
            return;
        }
        if (!PayForTests)
        {
            Console.WriteLine("[IAPStore] InitiatePurchase " + product.Identifier + ": unpaid (cancelled)");
            FirePurchaseFailed(product, IAPStorePurchaseFailedError.UserCancelled);
            return;
        }

        Console.WriteLine("[IAPStore] InitiatePurchase " + product.Identifier + ": paid (PayForTests)");
        var purchase = new Purchase<T>(product, Guid.NewGuid().ToString("N"));
        _unconsumed.Add(purchase);
        StoredPurchases.Add(new Dictionary<string, object>
        {
            { ProductIdKey, product.Identifier },
            { TransactionIdKey, purchase.TransactionId }
        });
        Storage.SaveAll();
        if (PurchaseSuccessEvent != null)
        {
            PurchaseSuccessEvent(purchase);
        }
    }

    /// <summary>
    /// Checks purchases the store still has to settle. This store settles every purchase at once,
    /// so none is ever pending (nor deferred).
    /// </summary>
    public void ValidatePurchases()
    {
    }

    public void MaskPurchaseAsConsumed(Purchase<T> purchase)
    {
        _unconsumed.Remove(purchase);
        StoredPurchases.RemoveAll(stored =>
        {
            var dict = stored as Dictionary<string, object>;
            return dict != null && (dict.GetValueOrDefault(TransactionIdKey) as string) == purchase.TransactionId;
        });
    }

    private List<object> StoredPurchases
    {
        get
        {
            Dictionary<string, object> storage = Storage.Get(StorageLifecycle.Forever).GetDictionary(StorageKey);
            if (!(storage.ContainsKey(UnconsumedKey) && storage[UnconsumedKey] is List<object>))
            {
                storage[UnconsumedKey] = new List<object>();
            }
            return (List<object>)storage[UnconsumedKey];
        }
    }

    private T FindProduct(string identifier)
    {
        return _products.Find(p => p.Identifier == identifier);
    }

    private void FirePurchaseFailed(T product, IAPStorePurchaseFailedError error)
    {
        if (PurchaseFailedEvent != null)
        {
            PurchaseFailedEvent(product, error);
        }
    }
}
