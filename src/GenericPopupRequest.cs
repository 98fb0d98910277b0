using System;
using CIG.Translation;
using UnityEngine;

/// <summary>
/// A message or confirmation shown by GenericPopupState. It opens at once, on top of any popup
/// already showing, so a popup can ask for confirmation. A null button text hides that button.
/// </summary>
public class GenericPopupRequest : PopupRequest
{
    public GenericPopupRequest(ILocalizedString title, ILocalizedString bodytext, ILocalizedString greentext, ILocalizedString redtext, Sprite icon, Action greenAction, Action redAction, Action closeAction, bool dismissable = true, bool forceShow = false)
        : base(typeof(GenericPopupState), false)
    {
        Title = title;
        Bodytext = bodytext;
        Greentext = greentext;
        Redtext = redtext;
        Icon = icon;
        GreenAction = greenAction;
        RedAction = redAction;
        CloseAction = closeAction;
        Dismissable = dismissable;
    }

    public ILocalizedString Title { get; private set; }
    public ILocalizedString Bodytext { get; private set; }
    public ILocalizedString Greentext { get; private set; }
    public ILocalizedString Redtext { get; private set; }
    public Sprite Icon { get; private set; }
    public Action GreenAction { get; private set; }
    public Action RedAction { get; private set; }
    public Action CloseAction { get; private set; }

    /// <summary>
    /// Whether the close button and a tap on the black overlay may close the popup.
    /// </summary>
    public bool Dismissable { get; private set; }

    /// <summary>
    /// A message with an icon and one "ok" button.
    /// </summary>
    public static GenericPopupRequest GetInfoPopup(ILocalizedString title, ILocalizedString bodytext, Sprite icon, bool dismissable, bool forceShow)
    {
        return new GenericPopupRequest(title, bodytext, Localization.Key("ok"), null, icon, null, null, null, dismissable, forceShow);
    }

    public static GenericPopupRequest GetOkPopup(ILocalizedString title, ILocalizedString bodytext)
    {
        return new GenericPopupRequest(title, bodytext, Localization.Key("ok"), null, null, null, null, null);
    }
}
