/*
 * Fills one shop entry from a building and forwards its click. Init must run first: it stores the
 * building, the locked flag and the callback that OnClicked later uses, sets the labels and the
 * sprite, and writes the unlock level only for a locked item. OnClicked is meant for the button
 * and passes the stored building to the callback.
 */
using System;
using CIG.Translation;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A building in the shop: its picture, name and price. A locked building shows the level that
/// unlocks it and ignores clicks.
/// </summary>
public class BuildingShopItem : MonoBehaviour
{
    [SerializeField]
    private Image _image;
    [SerializeField]
    private LocalizedText _nameLabel;
    [SerializeField]
    private LocalizedText _priceLabel;
    [SerializeField]
    private GameObject _lockedContainer;
    [SerializeField]
    private LocalizedText _unlockLevelLabel;

    private CIGBuilding _building;
    private bool _locked;
    private Action<CIGBuilding> _onClick;

    public void Init(CIGBuilding building, bool locked, Action<CIGBuilding> onClick)
    {
        _building = building;
        _locked = locked;
        _onClick = onClick;
        // Renames the GameObject, e.g. "BuildingShopItem:House" for a building object named House;
        // GetType gives a subclass's name if one is used.
        name = string.Format("{0}:{1}", GetType().Name, building.name);

        _nameLabel.LocalizedString = building.LocalName;
        _priceLabel.LocalizedString = CIGUtilities.LocalizedString(building.PurchasePrice);
        // With no tile or no sprite renderer, the image keeps whatever sprite it already had.
        if (building.tile != null && building.tile.spriteRenderer != null)
        {
            _image.sprite = building.tile.spriteRenderer.sprite;
        }

        // The unlock label is only written when locked; an unlocked item hides the whole
        // container, so an old level never shows.
        _lockedContainer.SetActive(locked);
        if (locked)
        {
            _unlockLevelLabel.LocalizedString = Localization.Integer(building.NextUnlockLevel);
        }
    }

    public void OnClicked()
    {
        // A click before Init, on a locked item or with no callback does nothing.
        if (!_locked && _onClick != null)
        {
            _onClick(_building);
        }
    }
}
