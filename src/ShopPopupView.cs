/*
 * Builds and shows the shop popup's two kinds of content: in-app purchase tabs (gold, cash, their
 * sale variants and cranes) and building tabs. The purchase tabs use instantiated item views per
 * shop type, and the building tabs use a recycling grid. UpdateIapItems reads products from the
 * store, assigns prices by list position from fixed tables and creates hidden item views;
 * ShowItems then makes only the chosen type visible. Building lists are filtered and ordered by
 * FilterBuildings and handed to the grid one index at a time through InitBuildingItem. Per-tab
 * scroll positions are cached on tab change and close and restored in SwitchContent, and clicks
 * are forwarded to ShopPopupState.
 */
using System;
using System.Collections.Generic;
using CIG;
using CIG.Translation;
using IXBERO.Core;
using LanvoRix;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

/// <summary>
/// Shop popup.
/// </summary>
///
public class ShopPopupView : PopupBaseView
{
	//-------------------------------------------------------------------------------------------------
	// PRIVATE MEMBERS
	//-------------------------------------------------------------------------------------------------

	private static readonly Dictionary<CIGEnums.ShopType, Predicate<QUAMEZAStoreProduct>> currencyIAPShopMapping = new Dictionary<CIGEnums.ShopType, Predicate<QUAMEZAStoreProduct>>()
	{
		{ CIGEnums.ShopType.Shop_gold, p => p.Category == CIGEnums.StoreProductCategory.Shop && p.Currencies.Contains("Gold") },
		{ CIGEnums.ShopType.Shop_goldSale, p => p.Category == CIGEnums.StoreProductCategory.ShopSale && p.Currencies.Contains("Gold") },
		{ CIGEnums.ShopType.Shop_cash, p => p.Category == CIGEnums.StoreProductCategory.Shop && p.Currencies.Contains("Cash") },
		{ CIGEnums.ShopType.Shop_cashSale, p => p.Category == CIGEnums.StoreProductCategory.ShopSale && p.Currencies.Contains("Cash") },
	};

	/// <summary>
	/// Every shop type that ShowItems walks; each needs an entry in _sortedStoreProductViews, which
	/// UpdateIapItems provides for the four mapped types plus cranes.
	/// </summary>
	private static readonly CIGEnums.ShopType[] IAPShopCategories = { CIGEnums.ShopType.Shop_gold, CIGEnums.ShopType.Shop_goldSale, CIGEnums.ShopType.Shop_cash, CIGEnums.ShopType.Shop_cashSale, CIGEnums.ShopType.Shop_cranes };

	[SerializeField]
	private RectTransform _windowContainerTransform = null;

	[SerializeField]
	private TabView _tabView = null;

	[SerializeField]
	private ScrollRect _scrollRect = null;

	[SerializeField]
	[Header("Iaps")]
	private GameObject _goldSaleIcon = null;

	[SerializeField]
	private GameObject _cashSaleIcon = null;

	[SerializeField]
	private IAPShopItem _iapPrefab = null;

	[SerializeField]
	private CraneShopItem _cranePrefab = null;

	[SerializeField]
	private Transform _iapItemsContainer = null;

	[SerializeField]
	[Header("Buildings")]
	private RecyclerGridLayoutGroup _recyclerView = null;

	[SerializeField]
	private GameObject _buildingItemsContainter = null;

	[SerializeField]
	private GameObject _scrollbarContainer = null;

	/// <summary>
	/// Set in Init; its InitializedEvent subscription is removed either in OnStoreInitialized or in
	/// OnDestroy.
	/// </summary>
	private IAPStore<QUAMEZAStoreProduct> _store = null;
	/// <summary>
	/// Item views per IAP shop type. UpdateIapItems destroys and rebuilds all of them, and every
	/// view starts hidden until ShowItems picks its type.
	/// </summary>
	private Dictionary<CIGEnums.ShopType, List<ShopItem>> _sortedStoreProductViews = new Dictionary<CIGEnums.ShopType, List<ShopItem>>();
	/// <summary>
	/// Caches the BuildingShopItem component of each pooled grid instance, so GetComponent runs
	/// once per instance.
	/// </summary>
	private Dictionary<GameObject, BuildingShopItem> _buildingShopItemViews = new Dictionary<GameObject, BuildingShopItem>();

	/// <summary>
	/// Scroll state saved per tab. The content width is kept so SwitchContent can rescale the
	/// normalized position if the width has changed since it was saved.
	/// </summary>
	private struct CachedScrollPosition
	{
		public CachedScrollPosition(float contentWidth, float normalizedHorizontalPosition)
		{
			ContentWidth = contentWidth;
			NormalizedHorizontalPosition = normalizedHorizontalPosition;
		}

		public float ContentWidth { get; set; }
		public float NormalizedHorizontalPosition { get; set; }
	}

	/// <summary>
	/// Keyed by tab index; written by Close for the active tab and by OnTabIndexChanged for the tab
	/// being left.
	/// </summary>
	private readonly Dictionary<int, CachedScrollPosition> _lastScrollPositionsPerTab = new Dictionary<int, CachedScrollPosition>();
	/// <summary>
	/// Filtered list for the current building tab; the grid asks for entries by index through
	/// InitBuildingItem.
	/// </summary>
	private List<CIGBuilding> _shopBuildings = new List<CIGBuilding>();
	/// <summary>
	/// Index in _shopBuildings where the locked tail starts; int.MaxValue before any filtering
	/// means no entry is flagged locked.
	/// </summary>
	private int _firstLockedIndex = int.MaxValue;

	/// <summary>
	/// Unsubscribes from the tab view and the store so neither keeps calling into a destroyed view.
	/// </summary>
	private void OnDestroy()
	{
		_tabView.TabIndexChangedEvent -= OnTabIndexChanged;

		if (_store != null)
		{
			_store.InitializedEvent -= OnStoreInitialized;
			_store = null;
		}
	}

	public override void Init()
	{
		base.Init();

		_store = IXBERO.Core.SingletonMonobehaviour<CIGStoreManager>.Instance.Store;
		var error = _store.LoadingError;

		// While the store is still loading its products, the items are rebuilt again once
		// InitializedEvent fires; UpdateIapItems still runs now with whatever the store already
		// has.
		if (error == IAPStoreError.ProductsNotLoaded || error == IAPStoreError.StoreInitializing)
		{
			// Storemanager initializing? Load again after init.
			_store.InitializedEvent += OnStoreInitialized;
		}

		UpdateIapItems();

		_tabView.TabIndexChangedEvent += OnTabIndexChanged;
	}

	/// <summary>
	/// Called when opening.
	/// </summary>
	public override void Open()
	{
		base.Open();

		// The request is keyed by this view and Close pops the same key, so every Open must be
		// matched by a Close.
		IXBERO.Core.SingletonMonobehaviour<FPSLimiter>.Instance.PushUnlimitedFPSRequest(this);
	}

	/// <summary>
	/// Used from the HUD, for convenience for sales.
	/// </summary>
	/// <param name="newTab"></param>
	public void OpenWithTab(CIGEnums.ShopMenuTabs newTab)
	{
		// The tab index is set before SwitchContent because SwitchContent reads ActiveTabIndex to
		// look up the cached scroll position.
		_tabView.ActiveTabIndex = (int)newTab;
		SwitchContent(newTab);
		Open();
	}

	/// <summary>
	/// Called when closing.
	/// </summary>
	public override void Close()
	{
		// Saves the active tab's scroll state before closing, so reopening that tab can restore
		// it.
		_lastScrollPositionsPerTab[_tabView.ActiveTabIndex] = new CachedScrollPosition(_scrollRect.content.rect.width, _scrollRect.horizontalNormalizedPosition);

		IXBERO.Core.SingletonMonobehaviour<FPSLimiter>.Instance.PopUnlimitedFPSRequest(this);
		// Returns the grid's instances to its pool.
		_recyclerView.PushInstances();

		base.Close();
	}

	public void SwitchContent(CIGEnums.ShopMenuTabs activeTab)
	{
		// IAP tabs show the plain item container without a scrollbar; every other tab shows the
		// building grid and scrollbar.
		if (activeTab == CIGEnums.ShopMenuTabs.Cash || activeTab == CIGEnums.ShopMenuTabs.Gold || activeTab == CIGEnums.ShopMenuTabs.Cranes)
		{
			_iapItemsContainer.gameObject.SetActive(true);
			_buildingItemsContainter.SetActive(false);
			_scrollbarContainer.SetActive(false);
		}
		else
		{
			_iapItemsContainer.gameObject.SetActive(false);
			_buildingItemsContainter.SetActive(true);
			_scrollbarContainer.SetActive(true);

			float horizontal = 0.0f;
			CachedScrollPosition position;
			// Without a cached entry the position resets to 0. Rescale example: a saved width of
			// 2000 at 0.5 with a current width of 1000 gives (2000 / 1000) * 0.5 = 1.0.
			if (_lastScrollPositionsPerTab.TryGetValue(_tabView.ActiveTabIndex, out position))
			{
				// Keep position relative to item width, so that screen width differences don't affect the scroll position.
				horizontal = (position.ContentWidth / _scrollRect.content.rect.width) * position.NormalizedHorizontalPosition;
			}
			_scrollRect.horizontalNormalizedPosition = horizontal;
		}
	}

	public void ShowItems(CIGEnums.ShopType category)
	{
		// Building categories rebuild the grid; category values not listed here do nothing.
		switch (category)
		{
			case CIGEnums.ShopType.Shop_gold:
			case CIGEnums.ShopType.Shop_goldSale:
			case CIGEnums.ShopType.Shop_cash:
			case CIGEnums.ShopType.Shop_cashSale:
			case CIGEnums.ShopType.Shop_cranes:
			{
				// Walks every IAP type's views, showing those of the requested type and hiding the
				// rest. The dictionary indexer throws if UpdateIapItems has not added a type.
				foreach(var iapShopType in IAPShopCategories)
				{
					var items = _sortedStoreProductViews[iapShopType];
					for (int i = 0, imax = items.Count; i < imax; ++i)
					{
						items[i].SetVisible(iapShopType == category);
					}
				}

				break;
			}
			case CIGEnums.ShopType.Shop_residential:
			case CIGEnums.ShopType.Shop_commercial:
			case CIGEnums.ShopType.Shop_community:
			case CIGEnums.ShopType.Shop_decorations:
			{
				ShowBuildings(category);
				break;
			}
		}
	}

	public void SetSaleIcons(bool hasGoldSale, bool hasCashSale)
	{
		_goldSaleIcon.SetActive(hasGoldSale);
		_cashSaleIcon.SetActive(hasCashSale);
	}

	public void SetScrollingEnabled(bool enabled)
	{
		_scrollRect.horizontal = enabled;
	}

	public void SetScrollPosition(float position)
	{
		_scrollRect.horizontalNormalizedPosition = position;
	}

	/// <summary>
	/// Rebuilds every IAP item view from the store. For each mapped shop type, products are fetched
	/// and a base price-per-currency coefficient is taken from the cheapest one. Prices are then
	/// replaced by position from GetPriceGoldAndCash, and each view gets a discount value comparing
	/// its coefficient with the base. Crane products follow with their own price table. Each
	/// product is also added to YcoolSDKManager's product list by identifier.
	/// </summary>
	public void UpdateIapItems()
	{
		// Clear previous items.
		foreach (var pair in _sortedStoreProductViews)
		{
			for (int i = 0, imax = pair.Value.Count; i < imax; ++i)
			{
				Destroy(pair.Value[i].gameObject);
			}
		}
		// Clearing after destroying lets the later Add call for each type succeed; Dictionary.Add
		// throws on a duplicate key.
		_sortedStoreProductViews.Clear();

        // The crane prefab's currency icon is copied into cash items further down; Find needs a
        // child at Button/CurrencyIcon on that prefab.
        GameObject goldCurrencyIcon = _cranePrefab.transform.Find("Button/CurrencyIcon").gameObject;

        foreach (var shopTypeCurrencyPair in currencyIAPShopMapping)
		{
            List<QUAMEZAStoreProduct> storeProducts = new List<QUAMEZAStoreProduct>();
            storeProducts.AddRange(_store.GetProducts(shopTypeCurrencyPair.Value));
            // Sorted by store price in ascending order, so index 0 is the cheapest product and
            // supplies the base coefficient.
            storeProducts.Sort((QUAMEZAStoreProduct a, QUAMEZAStoreProduct b) =>
            {
                return a.Price.CompareTo(b.Price);
            });
            decimal _basePrice = storeProducts.Count > 0 ? storeProducts[0].Price : 0m;
            decimal _baseCurrency = storeProducts.Count > 0 ? storeProducts[0].Currencies.SumValues : 0m;
            // A coefficient is price per unit of currency. It is 0 when there is no product or its
            // currency sum is not positive, and a 0 base makes every ratio below fall back to 1.
            decimal _baseCoefficient = (_baseCurrency <= 0)
               ? 0
               : _basePrice / _baseCurrency;

            // Re-sorted with the product type's own default ordering; positions, and so table
            // prices, come from this order rather than the store-price order above.
            storeProducts.Sort();

            List<ShopItem> shopItems = new List<ShopItem>();

			for (int i = 0, imax = storeProducts.Count; i < imax; ++i)
			{
                QUAMEZAStoreProduct sp = storeProducts[i];
                // The store price is overwritten from the fixed table by position, and the
                // coefficient below uses this new price.
                sp.Price = GetPriceGoldAndCash(i, shopTypeCurrencyPair.Key);
                sp.FormattedPrice = GetPriceGoldAndCashFormatted(i, shopTypeCurrencyPair.Key);
                decimal _currency = sp.Currencies.SumValues;
                decimal _coefficient = (_currency <= 0)
                    ? 0
                    : sp.Price / _currency;
                decimal _priceRatio = (_baseCoefficient <= 0 || _coefficient <= 0)
                    ? 1m
                    : _coefficient / _baseCoefficient;
                // Example: a base coefficient of 0.1 and an item priced 6 for 120 currency give a
                // coefficient of 0.05, a ratio of 0.5 and a discount value of 0.5. When either
                // coefficient is not positive, the value is 0.
                var _discountLerp = (float)(1m - _priceRatio);

                // Gold products past index 0 get no view, so the gold tab shows only the first
                // product; every other type gets one view per product.
                if (i <= 0 || shopTypeCurrencyPair.Key != CIGEnums.ShopType.Shop_gold)
                {
                    var item = Instantiate(_iapPrefab);
                    // The last argument is true only for the two sale shop types.
                    item.Init(sp, shopTypeCurrencyPair.Key, i, _discountLerp, OnIAPItemClick, shopTypeCurrencyPair.Key == CIGEnums.ShopType.Shop_cashSale || shopTypeCurrencyPair.Key == CIGEnums.ShopType.Shop_goldSale);
                    item.transform.SetParent(_iapItemsContainer, false);

                    // Cash items other than the first get a copy of the crane prefab's currency
                    // icon under their Button child.
                    if (shopTypeCurrencyPair.Key == CIGEnums.ShopType.Shop_cash && i != 0)
                    {
                        GameObject _goButtonContainer = item.transform.Find("Button").gameObject;
                        Instantiate(goldCurrencyIcon, _goButtonContainer.transform, false);
                    }

                    // Stays hidden until ShowItems selects this type.
                    item.SetVisible(false);
                    shopItems.Add(item);
                }

                // Runs for every product, including gold ones without a view; the first product
                // seen with a given identifier is the one kept.
                if (!YcoolSDKManager.instance.productList.ContainsKey(sp.Identifier))
                    YcoolSDKManager.instance.productList.Add(sp.Identifier, sp);
            }

			_sortedStoreProductViews.Add(shopTypeCurrencyPair.Key, shopItems);
		}

		// Crane products are sorted by store price and priced by position through GetPriceCrane,
		// with no discount calculation.
		List<QUAMEZAStoreProduct> products = new List<QUAMEZAStoreProduct>(_store.GetProducts(p => p.Category == CIGEnums.StoreProductCategory.Cranes));
		products.Sort((QUAMEZAStoreProduct a, QUAMEZAStoreProduct b) =>
		{
			return a.Price.CompareTo(b.Price);
		});

		List<ShopItem> craneItems = new List<ShopItem>();

		for(int i = 0, imax = products.Count; i < imax; ++i)
		{
			var sp = products[i];
			sp.Price = GetPriceCrane(i);
			sp.FormattedPrice = GetPriceFormattedCrane(i);
			var item = Instantiate(_cranePrefab);
			item.Init(sp, Localization.Literal(sp.FormattedPrice), i, OnCraneItemClick);
			item.transform.SetParent(_iapItemsContainer, false);
			item.SetVisible(false);
			craneItems.Add(item);
		}

		_sortedStoreProductViews.Add(CIGEnums.ShopType.Shop_cranes, craneItems);

	}

	/// <summary>
	/// Returns the current grid instances to the pool, rebuilds _shopBuildings for the category,
	/// then restarts the grid with the new count. The decoration list is the fallback for any
	/// unmatched category.
	/// </summary>
	private void ShowBuildings(CIGEnums.ShopType category)
	{
		_recyclerView.PushInstances();

		_shopBuildings.Clear();
		switch (category)
		{
			case CIGEnums.ShopType.Shop_residential: _shopBuildings = FilterBuildings(CityIsland.Current.Residential); break;
			case CIGEnums.ShopType.Shop_commercial: _shopBuildings = FilterBuildings(CityIsland.Current.Commercial); break;
			case CIGEnums.ShopType.Shop_community: _shopBuildings = FilterBuildings(CityIsland.Current.Community); break;
			default: _shopBuildings = FilterBuildings(CityIsland.Current.Decoration); break;
		}

		_recyclerView.Init(_shopBuildings.Count, InitBuildingItem);
	}

	private BuildingShopItem GetBuildingShopItemView(GameObject instance)
	{
		if (!_buildingShopItemViews.ContainsKey(instance))
		{
			_buildingShopItemViews[instance] = instance.GetComponent<BuildingShopItem>();
		}

		return _buildingShopItemViews[instance];
	}

	private bool InitBuildingItem(GameObject go, int index)
	{
		// Out-of-range indices return false without touching the view.
		if (index < 0 || index >= _shopBuildings.Count)
		{
			return false;
		}

		var view = GetBuildingShopItemView(go);
		// Entries at or past _firstLockedIndex, the merged tail built by FilterBuildings, are
		// shown as locked.
		view.Init(_shopBuildings[index], index >= _firstLockedIndex, OnBuildingItemClick);
		return true;
	}

	private void OnTabIndexChanged(int oldIndex, int newIndex)
	{
		// Caches the outgoing tab's scroll state before the state switches tabs, so SwitchContent
		// can later restore it.
		_lastScrollPositionsPerTab[oldIndex] = new CachedScrollPosition(_scrollRect.content.rect.width, _scrollRect.horizontalNormalizedPosition);
		((ShopPopupState)State).Show((CIGEnums.ShopMenuTabs)newIndex);
	}

	/// <summary>
	/// Removes products in place and advances only when one is kept. A product with neither Cash
	/// nor Gold is kept if its currencies are non-empty. A cash or gold product is kept only when
	/// its IsSale flag equals the current sale's flag for that currency.
	/// </summary>
	private void FilterProducts(List<QUAMEZAStoreProduct> products)
	{
		var currentSale = SingletonMonobehaviour<CIGSaleManager>.Instance.CurrentSale;

		for (int i = 0; i < products.Count; )
		{
			var product = products[i];
			var currencies = product.Currencies;
			bool filtered = !currencies.IsEmpty();
			if (currencies.ContainsApproximate("Cash"))
			{
				// Is a cash product
				filtered = product.IsSale == currentSale.Cash;
			}
			else if (currencies.ContainsApproximate("Gold"))
			{
				// Is a gold product
				filtered = product.IsSale == currentSale.Gold;
			}

			if (filtered)
			{
				++i;
			}
			else
			{
				products.RemoveAt(i);
			}
		}
	}

	private void OnStoreInitialized()
	{
		// Unsubscribes first, so the rebuild runs once per subscription.
		_store.InitializedEvent -= OnStoreInitialized;
		UpdateIapItems();
	}

	/// <summary>
	/// Builds the list for one building tab: unlocked buildings sorted by first unlock level, then
	/// a tail merging locked buildings with unlocked buildings that still have a later unlock
	/// level, ordered by NextUnlockLevel. Such unlocked buildings therefore appear twice, once in
	/// each part. Also sets _firstLockedIndex to the start of the tail.
	/// </summary>
	private List<CIGBuilding> FilterBuildings(CIGBuilding[] buildings)
	{
		// The number of level entries, which is the highest level.
		int maxLevel = SingletonMonobehaviour<GameState>.InstanceAs<CIGGameState>().Levels.Length;
		List<CIGBuilding> result = new List<CIGBuilding>();
		List<CIGBuilding> locked = new List<CIGBuilding>();
		List<CIGBuilding> upcomingUnlocks = new List<CIGBuilding>();
		for (int i = 0; i < buildings.Length; ++i)
		{
			var building = buildings[i];
			// Activatable buildings are never listed.
			if (building.activatable)
			{
				continue;
			}

			// Buildings whose first unlock level is above the highest level are hidden entirely;
			// no unlock levels means available from the start.
			bool unlockable = (building.unlockLevels.Length == 0 || building.unlockLevels[0] <= maxLevel);
			if (!unlockable)
			{
				continue;
			}

			// Don't show items that we've built the max number for.
			if (HasReachedBuiltLimit(building))
			{
				continue;
			}

			if (building.IsUnlocked)
			{
				result.Add(building);
				// int.MaxValue means there is no further unlock level; locked buildings with that
				// value are dropped entirely.
				if (building.NextUnlockLevel != int.MaxValue)
				{
					upcomingUnlocks.Add(building);
				}
			}
			else if (building.NextUnlockLevel != int.MaxValue)
			{
				locked.Add(building);
			}
		}

		result.Sort((CIGBuilding a, CIGBuilding b) =>
		{
			// Buildings without unlock levels sort as level 0, ahead of all others.
			int unlockA = (a.unlockLevels.Length == 0) ? 0 : a.unlockLevels[0];
			int unlockB = (b.unlockLevels.Length == 0) ? 0 : b.unlockLevels[0];
			return unlockA - unlockB;
		});

		locked.Sort((CIGBuilding a, CIGBuilding b) =>
		{
			return a.NextUnlockLevel - b.NextUnlockLevel;
		});

		upcomingUnlocks.Sort((CIGBuilding a, CIGBuilding b) =>
		{
			return a.NextUnlockLevel - b.NextUnlockLevel;
		});

		// Interleave the two lists in order to get an overview of new unlocks over time.
		_firstLockedIndex = result.Count;
		var iA = 0;
		var iB = 0;
		// Merges two ascending lists; on equal levels the locked building goes first. Example:
		// locked levels 3 and 5 with an upcoming level of 4 give 3, 4, 5.
		while (iA < locked.Count || iB < upcomingUnlocks.Count)
		{
			if (iA == locked.Count)
			{
				result.Add(upcomingUnlocks[iB++]);
			}
			else if (iB == upcomingUnlocks.Count)
			{
				result.Add(locked[iA++]);
			}
			else
			{
				int nextUnlockA = locked[iA].NextUnlockLevel;
				int nextUnlockB = upcomingUnlocks[iB].NextUnlockLevel;
				if (nextUnlockA <= nextUnlockB)
				{
					result.Add(locked[iA++]);
				}
				else
				{
					result.Add(upcomingUnlocks[iB++]);
				}
			}
		}

		return result;
	}

	/// <summary>
	/// A negative strictMax means no limit. Otherwise the limit is reached once the built count for
	/// the building's cached name is at least strictMax. Arguments that are not CIGBuilding never
	/// hit a limit.
	/// </summary>
	private bool HasReachedBuiltLimit(Building building)
	{
		// Only needed for CIGBuildings
		var cityBuilding = building as CIGBuilding;
		if (cityBuilding != null && cityBuilding.strictMax >= 0)
		{
			return SingletonMonobehaviour<GameStats>.InstanceAs<CIGGameStats>().NumberOf(building.CachedName) >= cityBuilding.strictMax;
		}

		return false;
	}

	/// <summary>
	/// The click handlers cast State to ShopPopupState, so this view must be paired with that state
	/// type.
	/// </summary>
	private void OnIAPItemClick(QUAMEZAStoreProduct product)
	{
		((ShopPopupState)State).HandleIAPItemClick(product);
	}

	private void OnCraneItemClick(QUAMEZAStoreProduct product)
	{
		((ShopPopupState)State).HandleCraneItemClick(product);
	}

	private void OnBuildingItemClick(CIGBuilding building)
	{
		((ShopPopupState)State).HandleBuildingItemClick(building);
	}

	private void OnGoldCraneClick()
	{
		((ShopPopupState)State).PurchaseGoldCrane();
	}

    /// <summary>
    /// Position-indexed crane price: indices 0 to 4 map to 40, 72, 130, 160 and 190, and any other
    /// index falls back to 40. Example: index 2 gives 130.
    /// </summary>
    private decimal GetPriceCrane(int _i)
    {
        decimal result;
        result = 40m;
        switch (_i)
        {
            case 0:
                result = 40m;
                break;
            case 1:
                result = 72m;
                break;
            case 2:
                result = 130m;
                break;
            case 3:
                result = 160m;
                break;
            case 4:
                result = 190m;
                break;
        }
        return result;
    }

    /// <summary>
    /// String counterpart of GetPriceCrane, with the same values and the same fallback of "40".
    /// </summary>
    private string GetPriceFormattedCrane(int _i)
    {
        string result;
        result = "40";
        switch (_i)
        {
            case 0:
                result = "40";
                break;
            case 1:
                result = "72";
                break;
            case 2:
                result = "130";
                break;
            case 3:
                result = "160";
                break;
            case 4:
                result = "190";
                break;
        }
        return result;
    }

    /// <summary>
    /// Position-indexed price for the gold and cash tabs: index 0 is 0 and indices 1 to 4 take
    /// per-type values. Sale types and indices past 4 stay 0. Example: index 3 gives 2800 for cash
    /// and 18 for gold.
    /// </summary>
    private decimal GetPriceGoldAndCash(int _i, CIGEnums.ShopType _shopType)
    {
        decimal result;
        result = 0m;
        switch (_i)
        {
            case 0:
                result = 0m;
                break;
            case 1:
                if (_shopType == CIGEnums.ShopType.Shop_cash)
                {
                    result = 120m;
                }
                else if (_shopType == CIGEnums.ShopType.Shop_gold)
                {
                    result = 1m;
                }
                break;
            case 2:
                if (_shopType == CIGEnums.ShopType.Shop_cash)
                {
                    result = 720m;
                }
                else if (_shopType == CIGEnums.ShopType.Shop_gold)
                {
                    result = 6m;
                }
                break;
            case 3:
                if (_shopType == CIGEnums.ShopType.Shop_cash)
                {
                    result = 2800m;
                }
                else if (_shopType == CIGEnums.ShopType.Shop_gold)
                {
                    result = 18m;
                }
                break;
            case 4:
                if (_shopType == CIGEnums.ShopType.Shop_cash)
                {
                    result = 15000m;
                }
                else if (_shopType == CIGEnums.ShopType.Shop_gold)
                {
                    result = 98m;
                }
                break;
        }
        return result;
    }

    /// <summary>
    /// Label for each position. It starts as the translated daily_reward text, which remains for
    /// sale types, for indices past 4, and for gold index 0 when CheckGoldFreeLastLogIn returns 1.
    /// Cash index 0, and gold index 0 in all other cases, get a fixed literal label instead.
    /// </summary>
    private string GetPriceGoldAndCashFormatted(int _i, CIGEnums.ShopType _shopType)
    {
        string result;
        result = Localization.Key("daily_reward").Translate();
        switch (_i)
        {
            case 0:
                if (_shopType == CIGEnums.ShopType.Shop_cash)
                {
                    result = "激励视频";
                }
                else if (_shopType == CIGEnums.ShopType.Shop_gold)
                {
                    if (CheckGoldFreeLastLogIn() != 1)
                    {
                        result = "激励视频";
                    }
                }
                break;
            case 1:
                if (_shopType == CIGEnums.ShopType.Shop_cash)
                {
                    result = " 120";
                }
                else if (_shopType == CIGEnums.ShopType.Shop_gold)
                {
                    result = "1元";
                }
                break;
            case 2:
                if (_shopType == CIGEnums.ShopType.Shop_cash)
                {
                    result = " 720";
                }
                else if (_shopType == CIGEnums.ShopType.Shop_gold)
                {
                    result = "6元";
                }
                break;
            case 3:
                if (_shopType == CIGEnums.ShopType.Shop_cash)
                {
                    result = " 2800";
                }
                else if (_shopType == CIGEnums.ShopType.Shop_gold)
                {
                    result = "18元";
                }
                break;
            case 4:
                if (_shopType == CIGEnums.ShopType.Shop_cash)
                {
                    result = " 15000";
                }
                else if (_shopType == CIGEnums.ShopType.Shop_gold)
                {
                    result = "98元";
                }
                break;
        }
        return result;
    }

    /// <summary>
    /// Reads the date stored under GoldFreeLastLogIn as digits: characters 0 to 3 are the year, 4
    /// to 5 the month, and the rest the day. Returns -1 when nothing is stored, 0 or 1 when the
    /// whole days since that date's midnight are 0 or 1, and -1 for any other gap. A malformed
    /// string makes int.Parse or the DateTime constructor throw.
    /// </summary>
    public int CheckGoldFreeLastLogIn()
    {
        string _goldFreeLastLogIn = PlayerPrefs.GetString("GoldFreeLastLogIn", "");
        if (_goldFreeLastLogIn.CompareTo("") == 0)
        {
            return -1;
        }
        else
        {
            int _year = int.Parse(_goldFreeLastLogIn.Remove(4));
            int _month = int.Parse(_goldFreeLastLogIn.Remove(0, 4).Remove(2));
            int _day = int.Parse(_goldFreeLastLogIn.Remove(0, 6));
            DateTime _lastLogIn = new DateTime(_year, _month, _day);
            DateTime _now = DateTime.Now;
            // TimeSpan.Days truncates, so 1 means the stored date was the previous calendar day
            // and 0 means today.
            if ((_now - _lastLogIn).Days == 1)
            {
                return 1;
            }
            else if ((_now - _lastLogIn).Days == 0)
            {
                return 0;
            }
            return -1;
        }
    }

    /// <summary>
    /// Same parsing and return values as CheckGoldFreeLastLogIn, for the date stored under
    /// CashFreeLastLogIn.
    /// </summary>
    public int CheckCashFreeLastLogIn()
    {
        string _cashFreeLastLogIn = PlayerPrefs.GetString("CashFreeLastLogIn", "");
        if (_cashFreeLastLogIn.CompareTo("") == 0)
        {
            return -1;
        }
        else
        {
            int _year = int.Parse(_cashFreeLastLogIn.Remove(4));
            int _month = int.Parse(_cashFreeLastLogIn.Remove(0, 4).Remove(2));
            int _day = int.Parse(_cashFreeLastLogIn.Remove(0, 6));
            DateTime _lastLogIn = new DateTime(_year, _month, _day);
            DateTime _now = DateTime.Now;
            if ((_now - _lastLogIn).Days == 1)
            {
                return 1;
            }
            else if ((_now - _lastLogIn).Days == 0)
            {
                return 0;
            }
            return -1;
        }
    }

    /// <summary>
    /// Returns the cash table value for indices 1 to 4 when the type is Shop_cash, and 0 for every
    /// other type or index.
    /// </summary>
    private decimal GetCash(int _i, CIGEnums.ShopType _shopType)
    {
        decimal result;
        result = 0m;
        switch (_i)
        {
            case 0:
                result = 0m;
                break;
            case 1:
                if (_shopType == CIGEnums.ShopType.Shop_cash)
                {
                    result = 120m;
                }
                break;
            case 2:
                if (_shopType == CIGEnums.ShopType.Shop_cash)
                {
                    result = 720m;
                }
                break;
            case 3:
                if (_shopType == CIGEnums.ShopType.Shop_cash)
                {
                    result = 2800m;
                }
                break;
            case 4:
                if (_shopType == CIGEnums.ShopType.Shop_cash)
                {
                    result = 15000m;
                }
                break;
        }
        return result;
    }
}
