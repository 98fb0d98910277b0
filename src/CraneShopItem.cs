/*
 * Shop entry for a crane pack: it picks a numbered sprite and builds a singular or plural
 * localized title, then passes them to the base ShopItem.Init and shows the gold currency icon.
 * The product overload wraps its click callback so the product is handed back to the caller.
 */
using System;
using CIG;
using CIG.Translation;
using IXBERO.Core;
using UnityEngine;
using UnityEngine.UI;

public class CraneShopItem : ShopItem
{
    #region Inspector Members
    [SerializeField]
    private Image _goldCurrencyIcon;
    #endregion

    #region Public Methods
    public void Init(ILocalizedString price, int craneCount, int index, Action onClick)
    {
        // Asset names are 1-based, so index 0 loads "cranes1" and index 2 loads "cranes3".
        Sprite craneSprite = SingletonMonobehaviour<CurrencyPackSpriteAssetCollection>.Instance.GetAsset(string.Format("cranes{0}", index + 1));

        ILocalizedString description = Localization.Format(
            Localization.Key(craneCount == 1 ? "iap.title.cranes$1" : "iap.title.cranes$n"),
            Localization.Integer(craneCount)
            );

        // Passing the panel's current sprite leaves the panel looking as it did.
        Init(onClick, description, price, craneSprite, _panel.sprite);
        _goldCurrencyIcon.gameObject.SetActive(true);
    }

    public void Init(QUAMEZAStoreProduct product, ILocalizedString price, int index, Action<QUAMEZAStoreProduct> onClick)
    {
        // The lambda captures product, so the caller's handler receives it on click.
        Init(price, product.CraneCount, index, () => onClick(product));
        _goldCurrencyIcon.gameObject.SetActive(true);
    }
    #endregion
}
