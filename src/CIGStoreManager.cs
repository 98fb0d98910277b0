/*
 * Reads the product list from a tab-separated file in Awake and initializes the store with it.
 * Start, which Unity runs after every Awake, then gives the loaded store to the SDK manager's
 * Init. When a purchase is paid, ConsumeProduct adds the product's cranes through
 * CIGBuilderManager and its currencies through the game state. FireProductConsumedEvent then posts
 * a rating trigger.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using IXBERO.Core;
using LanvoRix;
using UnityEngine;

/// <summary>
/// Owns the in-app store, filled from Data/store_products.txt, hands it to the channel SDK
/// manager's purchase flow, and hands out the shop's products (currency and crane packs) once
/// they are paid.
/// </summary>
[IXBERO.Core.PersistentManager]
public sealed class CIGStoreManager : SingletonMonobehaviour<CIGStoreManager>, IProductConsumer
{
    private const string ProductsFileName = "store_products.txt";

    private readonly IAPStore<QUAMEZAStoreProduct> _store = new IAPStore<QUAMEZAStoreProduct>();

    public IAPStore<QUAMEZAStoreProduct> Store
    {
        get { return _store; }
    }

    /// <summary>
    /// Hands out shop, sale and crane packs; starter deals have their own consumer.
    /// </summary>
    public IProductConsumer IAPShopProductConsumer
    {
        get { return this; }
    }

    protected override void Awake()
    {
        base.Awake();
        // When _isValidNewInstance is false, this instance loads nothing.
        if (!_isValidNewInstance)
        {
            return;
        }
        // A missing file gives an empty list, and unreadable lines are skipped, so the store
        // starts with whatever parsed.
        _store.Initialize(LoadProducts(Path.Combine(AppContext.BaseDirectory, "Data", ProductsFileName)));
    }

    private void Start()
    {
        if (YcoolSDKManager.instance != null)
        {
            YcoolSDKManager.instance.Init(_store);
        }
        else
        {
            Debug.LogWarning("CIGStoreManager: no channel SDK manager to take the store's purchases.");
        }
    }

    public bool ConsumeProduct(QUAMEZAStoreProduct product)
    {
        // Returns false and gives nothing when the game state is not available.
        if (!SingletonMonobehaviour<GameState>.IsAvailable)
        {
            return false;
        }
        // Cranes come first: a crane product with no builder manager returns false before any
        // currency is given. A product with neither cranes nor currencies still returns true.
        if (product.CraneCount > 0)
        {
            if (!SingletonMonobehaviour<CIGBuilderManager>.IsAvailable)
            {
                return false;
            }
            SingletonMonobehaviour<CIGBuilderManager>.Instance.AddCranes(product.CraneCount);
        }
        if (!product.Currencies.IsEmpty())
        {
            SingletonMonobehaviour<GameState>.InstanceAs<CIGGameState>().GiveCurrencies(product.Currencies);
        }
        return true;
    }

    /// <summary>
    /// A purchase is an interesting moment to ask for a rating.
    /// </summary>
    public void FireProductConsumedEvent(QUAMEZAStoreProduct product)
    {
        // With no Messenger registered, no event is sent.
        if (ServiceLocator.WasRegistered<Messenger>())
        {
            ServiceLocator.Find<Messenger>().Invoke(new InterestingRatingTriggerEvent<CIGInterestingRatingTriggerEventType>(CIGInterestingRatingTriggerEventType.IAPPurchase));
        }
    }

    /// <summary>
    /// Each kept line needs six tab-separated fields: category name, product id, currencies or "-",
    /// price, crane count and level value. Extra fields are ignored, and blank lines or lines
    /// starting with # are skipped.
    /// </summary>
    private static List<QUAMEZAStoreProduct> LoadProducts(string path)
    {
        var products = new List<QUAMEZAStoreProduct>();
        if (!File.Exists(path))
        {
            Debug.LogError("Store products not found: " + path);
            return products;
        }

        foreach (string rawLine in File.ReadAllLines(path))
        {
            string line = rawLine.Trim();
            if (line.Length == 0 || line.StartsWith("#"))
            {
                continue;
            }

            string[] fields = line.Split('\t');
            CIGEnums.StoreProductCategory category;
            Currencies currencies;
            decimal price;
            int cranes;
            int levels;
            // Numbers are parsed with the invariant culture, so the price always uses a dot, e.g.
            // 4.99, whatever the device language.
            if (fields.Length < 6
                || !Enum.TryParse(fields[0].Trim(), out category)
                || !TryParseCurrencies(fields[2].Trim(), out currencies)
                || !decimal.TryParse(fields[3].Trim(), NumberStyles.Number, CultureInfo.InvariantCulture, out price)
                || !int.TryParse(fields[4].Trim(), NumberStyles.Integer, CultureInfo.InvariantCulture, out cranes)
                || !int.TryParse(fields[5].Trim(), NumberStyles.Integer, CultureInfo.InvariantCulture, out levels))
            {
                Debug.LogError("Store products: unreadable line '" + rawLine + "'");
                continue;
            }

            // The shown price keeps up to two decimals without trailing zeros, followed by a fixed
            // currency sign: 4.99 gives "4.99", 6.50 gives "6.5" and 6 gives "6".
            string formattedPrice = price.ToString("0.##", CultureInfo.InvariantCulture) + "元";
            products.Add(new QUAMEZAStoreProduct(category, fields[1].Trim(), currencies, price, formattedPrice, cranes, levels));
        }
        return products;
    }

    /// <summary>
    /// "-" stands for no currencies (crane packs).
    /// </summary>
    private static bool TryParseCurrencies(string text, out Currencies currencies)
    {
        // Exact match only; the caller trims the field first, so " - " also counts.
        if (text == "-")
        {
            currencies = Currencies.Zero;
            return true;
        }
        return Currencies.TryParse(text, out currencies);
    }
}
