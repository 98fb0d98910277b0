/*
 * UpdateInfo sets the whole popup from the state's texts in one call. A null title or body shows
 * empty text, and the icon and close button are only touched when they are assigned in the
 * inspector. The green, red and close buttons report to GenericPopupState, and the black overlay
 * goes straight to the popup state's Dismiss.
 */
using CIG.Translation;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// View of GenericPopupState. Buttons without text are hidden, as is the icon without a sprite.
/// A popup that is not dismissable hides its close button and ignores the black overlay.
/// </summary>
public class GenericPopupView : PopupBaseView
{
    [SerializeField]
    private LocalizedText _titleLabel;
    [SerializeField]
    private LocalizedText _bodyLabel;
    [SerializeField]
    private GameObject _greenButton;
    [SerializeField]
    private LocalizedText _greenLabel;
    [SerializeField]
    private GameObject _redButton;
    [SerializeField]
    private LocalizedText _redLabel;
    [SerializeField]
    private Image _icon;
    [SerializeField]
    private GameObject _closeButton;

    public bool Dismissable { get; private set; }

    public void UpdateInfo(ILocalizedString title, ILocalizedString bodytext, ILocalizedString greentext, ILocalizedString redtext, Sprite icon, bool dismissable)
    {
        Dismissable = dismissable;

        _titleLabel.LocalizedString = title ?? Localization.EmptyLocalizedString;
        _bodyLabel.LocalizedString = bodytext ?? Localization.EmptyLocalizedString;

        // Each button is visible only when it has text. Its label is written only then, so a
        // hidden button may keep older text.
        _greenButton.SetActive(greentext != null);
        if (greentext != null)
        {
            _greenLabel.LocalizedString = greentext;
        }

        _redButton.SetActive(redtext != null);
        if (redtext != null)
        {
            _redLabel.LocalizedString = redtext;
        }

        if (_icon != null)
        {
            _icon.gameObject.SetActive(icon != null);
            // The sprite is assigned even when null, so a popup without an icon clears the
            // previous one.
            _icon.sprite = icon;
        }

        if (_closeButton != null)
        {
            _closeButton.SetActive(dismissable);
        }
    }

    public void OnGreenClicked()
    {
        ((GenericPopupState)State).GreenButton();
    }

    public void OnRedClicked()
    {
        ((GenericPopupState)State).RedButton();
    }

    public override void OnCloseClicked()
    {
        ((GenericPopupState)State).CloseButton();
    }

    public override void OnBlackOverlayClicked()
    {
        PopupState.Dismiss();
    }
}
