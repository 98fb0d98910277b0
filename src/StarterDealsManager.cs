using System;
using System.Collections.Generic;
using IXBERO.Core;
using IXBERO.Storage;
using LanvoRix;
using UnityEngine;

/// <summary>
/// The starter deals: a cash pack with cranes and a gold pack with levels, each sold once, on
/// offer for a limited time from the start of a game.
/// </summary>
public sealed class StarterDealsManager : SingletonMonobehaviour<StarterDealsManager>, IProductConsumer
{
    private const string StorageKey = "StarterDealsManager";
    private const string StartTicksKey = "StartTicks";
    private const string BoughtCashKey = "BoughtCash";
    private const string BoughtGoldKey = "BoughtGold";

    [SerializeField]
    private float _dealHours = 72f;

    private bool _wasAvailable;

    /// <summary>
    /// Raised with the new state whenever the deals come on or go off offer, or one is bought.
    /// </summary>
    public event Action<bool> StarterDealsAvailableChangedEvent;

    public bool IsActiveAndAvailable
    {
        get
        {
            bool cashOnOffer = CashProduct != null && !HasBoughtCashProduct;
            bool goldOnOffer = GoldProduct != null && !HasBoughtGoldProduct;
            return TimeRemainingSeconds > 0d && (cashOnOffer || goldOnOffer);
        }
    }

    public QUAMEZAStoreProduct CashProduct
    {
        get { return FindDeal("Cash"); }
    }

    public QUAMEZAStoreProduct GoldProduct
    {
        get { return FindDeal("Gold"); }
    }

    public bool HasBoughtCashProduct
    {
        get { return State.ContainsKey(BoughtCashKey) && (bool)State[BoughtCashKey]; }
    }

    public bool HasBoughtGoldProduct
    {
        get { return State.ContainsKey(BoughtGoldKey) && (bool)State[BoughtGoldKey]; }
    }

    public double TimeRemainingSeconds
    {
        get
        {
            var end = new DateTime(StartTicks, DateTimeKind.Utc).AddHours(_dealHours);
            return Math.Max(0d, (end - DateTime.UtcNow).TotalSeconds);
        }
    }

    private Dictionary<string, object> State
    {
        get { return Storage.Get(StorageLifecycle.Game).GetDictionary(StorageKey); }
    }

    /// <summary>
    /// When the offer started: the first time it is asked for in a game (Game storage is cleared
    /// for a new one).
    /// </summary>
    private long StartTicks
    {
        get
        {
            if (!(State.ContainsKey(StartTicksKey) && State[StartTicksKey] is long))
            {
                State[StartTicksKey] = DateTime.UtcNow.Ticks;
            }
            return (long)State[StartTicksKey];
        }
    }

    protected override void Awake()
    {
        base.Awake();
        if (!_isValidNewInstance)
        {
            return;
        }
        _wasAvailable = IsActiveAndAvailable;
    }

    private void Update()
    {
        FireIfAvailabilityChanged();
    }

    /// <summary>
    /// Hands out the pack's currencies and cranes, and the levels as the XP they take.
    /// </summary>
    public bool ConsumeProduct(QUAMEZAStoreProduct product)
    {
        if (!SingletonMonobehaviour<CIGStoreManager>.Instance.ConsumeProduct(product))
        {
            return false;
        }
        if (product.LevelCount > 0)
        {
            CIGGameState gameState = SingletonMonobehaviour<GameState>.InstanceAs<CIGGameState>();
            gameState.GiveCurrencies(new Currencies(CIGGameState.XPCurrency, gameState.GetXpForLevelsUp(product.LevelCount)));
        }

        if (product == CashProduct)
        {
            State[BoughtCashKey] = true;
        }
        else if (product == GoldProduct)
        {
            State[BoughtGoldKey] = true;
        }
        return true;
    }

    /// <summary>
    /// Tells the listeners, since a bought deal is no longer for sale.
    /// </summary>
    public void FireProductConsumedEvent(QUAMEZAStoreProduct product)
    {
        _wasAvailable = IsActiveAndAvailable;
        if (StarterDealsAvailableChangedEvent != null)
        {
            StarterDealsAvailableChangedEvent(_wasAvailable);
        }
    }

    private void FireIfAvailabilityChanged()
    {
        bool available = IsActiveAndAvailable;
        if (available != _wasAvailable)
        {
            _wasAvailable = available;
            if (StarterDealsAvailableChangedEvent != null)
            {
                StarterDealsAvailableChangedEvent(available);
            }
        }
    }

    private QUAMEZAStoreProduct FindDeal(string currency)
    {
        foreach (QUAMEZAStoreProduct product in SingletonMonobehaviour<CIGStoreManager>.Instance.Store.GetProducts(p => p.Category == CIGEnums.StoreProductCategory.StarterDeal && p.Currencies.Contains(currency)))
        {
            return product;
        }
        return null;
    }
}
