using System;
using System.Globalization;
using IXBERO.Core;
using LanvoRix;
using UnityEngine;

/// <summary>
/// The shop: gold, cash and crane packs, and one tab per building category. Gold packs are bought
/// with money through the channel SDK, cash packs and cranes with gold; a pack priced 0 is
/// unlocked by watching a rewarded video. A building opens its preview, whose green button buys
/// it.
/// </summary>
public class ShopPopupState : PopupBaseState
{
    /// <summary>
    /// Reward nodes of the channel SDK for the free gold and free cash packs.
    /// </summary>
    private const int FreeGoldVideoNode = 2;
    private const int FreeCashVideoNode = 3;

    private ShopPopupView ShopView
    {
        get { return (ShopPopupView)View; }
    }

    public override void OpenPopup(PopupRequest request)
    {
        base.OpenPopup(request);

        ShopPopupRequest shopRequest = request as ShopPopupRequest;
        CIGEnums.ShopMenuTabs tab = shopRequest != null ? shopRequest.Tab : CIGEnums.ShopMenuTabs.Residential;
        ShopView.OpenWithTab(tab);
        Show(tab);
    }

    /// <summary>
    /// Shows the items of a tab; the cash and gold tabs show their sale packs while a sale runs.
    /// </summary>
    public void Show(CIGEnums.ShopMenuTabs tab)
    {
        CIGSaleManager.Sale sale = SingletonMonobehaviour<CIGSaleManager>.Instance.CurrentSale;

        ShopView.SwitchContent(tab);
        ShopView.ShowItems(GetShopType(tab, sale));
        ShopView.SetSaleIcons(sale.Gold, sale.Cash);
    }

    public void SetScrollingEnabled(bool enabled)
    {
        ShopView.SetScrollingEnabled(enabled);
    }

    public void SetScrollPosition(float position)
    {
        ShopView.SetScrollPosition(position);
    }

    /// <summary>
    /// A gold or cash pack.
    /// </summary>
    public void HandleIAPItemClick(QUAMEZAStoreProduct product)
    {
        bool isGold = product.Currencies.Contains("Gold");
        if (product.Price <= 0m)
        {
            // Free pack: the currency is given once the rewarded video has been watched; the gold
            // pack is given at once as the daily reward when it was last taken yesterday.
            if (isGold)
            {
                Action takeGold = () =>
                {
                    PlayerPrefs.SetString("GoldFreeLastLogIn", DateTime.Now.ToString("yyyyMMdd", CultureInfo.InvariantCulture));
                    YcoolSDKManager.instance.AddGold(product.Currencies.GetValue("Gold"));
                };
                if (ShopView.CheckGoldFreeLastLogIn() == 1)
                {
                    takeGold();
                }
                else
                {
                    YcoolSDKManager.instance.WatchVideoSuccess(takeGold, FreeGoldVideoNode);
                }
            }
            else
            {
                YcoolSDKManager.instance.WatchVideoSuccess(() => YcoolSDKManager.instance.AddCash(product.Currencies.GetValue("Cash")), FreeCashVideoNode);
            }
        }
        else if (isGold)
        {
            YcoolSDKManager.instance.Pay(product.Identifier);
        }
        else
        {
            decimal cash = product.Currencies.GetValue("Cash");
            SpendGold(product.Price, () => YcoolSDKManager.instance.AddCash(cash));
        }
    }

    /// <summary>
    /// A crane pack, bought with gold.
    /// </summary>
    public void HandleCraneItemClick(QUAMEZAStoreProduct product)
    {
        int cranes = product.CraneCount;
        SpendGold(product.Price, () => YcoolSDKManager.instance.AddCranes(cranes));
    }

    /// <summary>
    /// Buys the cheapest crane pack.
    /// </summary>
    public void PurchaseGoldCrane()
    {
        QUAMEZAStoreProduct cheapest = null;
        foreach (QUAMEZAStoreProduct product in SingletonMonobehaviour<CIGStoreManager>.Instance.Store.GetProducts(p => p.Category == CIGEnums.StoreProductCategory.Cranes))
        {
            if (cheapest == null || product.Price < cheapest.Price)
            {
                cheapest = product;
            }
        }

        if (cheapest != null)
        {
            HandleCraneItemClick(cheapest);
        }
    }

    /// <summary>
    /// Shows the building's preview on top of the shop.
    /// </summary>
    public void HandleBuildingItemClick(CIGBuilding building)
    {
        SingletonMonobehaviour<PopupManager>.Instance.RequestPopup(new BuildingPopupRequest(building, CIGEnums.BuildingPopupContent.Preview));
    }

    private static void SpendGold(decimal gold, System.Action onSpent)
    {
        SingletonMonobehaviour<GameState>.InstanceAs<CIGGameState>().SpendCurrencies(new Currencies("Gold", gold), (success, spent) =>
        {
            if (success)
            {
                onSpent();
            }
        });
    }

    private static CIGEnums.ShopType GetShopType(CIGEnums.ShopMenuTabs tab, CIGSaleManager.Sale sale)
    {
        switch (tab)
        {
            case CIGEnums.ShopMenuTabs.Cash:
                return sale.Cash ? CIGEnums.ShopType.Shop_cashSale : CIGEnums.ShopType.Shop_cash;
            case CIGEnums.ShopMenuTabs.Gold:
                return sale.Gold ? CIGEnums.ShopType.Shop_goldSale : CIGEnums.ShopType.Shop_gold;
            case CIGEnums.ShopMenuTabs.Cranes:
                return CIGEnums.ShopType.Shop_cranes;
            case CIGEnums.ShopMenuTabs.Commercial:
                return CIGEnums.ShopType.Shop_commercial;
            case CIGEnums.ShopMenuTabs.Community:
                return CIGEnums.ShopType.Shop_community;
            case CIGEnums.ShopMenuTabs.Residential:
                return CIGEnums.ShopType.Shop_residential;
            default:
                return CIGEnums.ShopType.Shop_decorations;
        }
    }
}
