using System;
using CIG.Translation;
using IXBERO.Core;
using UnityEngine;

/// <summary>
/// A gold or cash pack in the shop: the amount, the price text, the pack's picture, and badges for
/// a sale and for the discount against the cheapest pack.
/// </summary>
public class IAPShopItem : ShopItem
{
    [SerializeField]
    private GameObject _saleBadge;
    [SerializeField]
    private GameObject _discountBadge;
    [SerializeField]
    private LocalizedText _discountLabel;

    /// <summary>
    /// The picture is "gold1", "gold2"... or "cash1"... from CurrencyPackSpriteAssetCollection,
    /// by index. discountLerp is the fraction saved per unit (0.2 shows 20%).
    /// </summary>
    public void Init(QUAMEZAStoreProduct product, CIGEnums.ShopType shopType, int index, float discountLerp, Action<QUAMEZAStoreProduct> onClick, bool isSale)
    {
        bool isGold = shopType == CIGEnums.ShopType.Shop_gold || shopType == CIGEnums.ShopType.Shop_goldSale;
        string currency = isGold ? "Gold" : "Cash";

        Sprite packSprite = SingletonMonobehaviour<CurrencyPackSpriteAssetCollection>.Instance.GetAsset(string.Format("{0}{1}", currency.ToLower(), index + 1));
        Init(() => onClick(product),
            Localization.Integer(product.Currencies.GetValue(currency)),
            Localization.Literal(product.FormattedPrice),
            packSprite,
            _panel.sprite);

        _saleBadge.SetActive(isSale);
        bool discounted = discountLerp >= 0.01f;
        _discountBadge.SetActive(discounted);
        if (discounted)
        {
            _discountLabel.LocalizedString = Localization.Percentage(discountLerp);
        }
    }
}
