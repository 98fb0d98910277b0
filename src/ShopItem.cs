/*
 * Base shop entry that fills its description, price, image and panel in Init and stores a click
 * callback that OnItemClicked runs. SetVisible shows or hides the whole object.
 */
using System;
using CIG;
using CIG.Translation;
using IXBERO.Core;
using UnityEngine;
using UnityEngine.UI;

public class ShopItem : MonoBehaviour
{
    #region Inspector Members
    [SerializeField]
    protected Image _windowBackground;
    [SerializeField]
    protected Image _panel;
    [SerializeField]
    protected Image _image;
    [SerializeField]
    protected LocalizedText _descriptionLabel;
    [SerializeField]
    protected LocalizedText _priceLabel;
    #endregion

    #region Fields
    /// <summary>
    /// Set by Init and null until then, so a click before Init does nothing.
    /// </summary>
    private Action _onClick;
    #endregion

    #region Public Methods
    public void Init(Action onClick, ILocalizedString description, ILocalizedString price, Sprite imageSprite, Sprite panelSprite)
    {
        _onClick = onClick;
        _descriptionLabel.LocalizedString = description;
        _priceLabel.LocalizedString = price;
        // Both sprites are always overwritten; CraneShopItem passes the panel's own sprite back to
        // keep the panel unchanged.
        _panel.sprite = panelSprite;
        _image.sprite = imageSprite;
    }

    public void OnItemClicked()
    {
        if (_onClick != null)
        {
            _onClick();
        }
    }

    public void SetVisible(bool enabled)
    {
        gameObject.SetActive(enabled);
    }
    #endregion
}
