/*
 * Menu popup view whose button handlers forward to QuanoTroMenuPopupState, and which renders the
 * friend-code label.
 */
using CIG.Translation;
using UnityEngine;

public class QuanoTroMenuPopupView : PopupBaseView
{
    private enum Platform
    {
        None,
        IOS,
        Android
    }

    // UI
    [SerializeField]
    private LocalizedText _friendLabel = null;

    [SerializeField]
    private GameObject _giftsButton = null;

    #region Button clicked event handlers

    /// <summary>
    /// Each handler casts State to QuanoTroMenuPopupState, so this view must be paired with that
    /// state type.
    /// </summary>
    public void OnYouClicked()
    {
        ((QuanoTroMenuPopupState)State).OpenYouPopup();
    }

    public void OnGiftsClicked()
    {
        ((QuanoTroMenuPopupState)State).OpenGiftsPopup();
    }

    public void OnMoreGamesClicked()
    {
        ((QuanoTroMenuPopupState)State).OpenMoreGamesPopup();
    }

    public void OnNewsletterClicked()
    {
        ((QuanoTroMenuPopupState)State).OpenNewsletterPopup();
    }

    public void OnFAQClicked()
    {
        ((QuanoTroMenuPopupState)State).ShowFAQ();
    }

    #endregion // Button clicked event handlers

    #region Internal methods

    public void SetFriendcode(string friendcode)
    {
        // A null or empty code shows the localized loading text, which is what Enter displays
        // before the web service has a user key; either text is then inserted into the friend-code
        // template.
        ILocalizedString friendcodeString = string.IsNullOrEmpty(friendcode) ? Localization.Key("social_loading") : Localization.Literal(friendcode);
        _friendLabel.LocalizedString = Localization.Format(Localization.Key("loading_screen.social_your_friendcode"), friendcodeString);
    }

    #endregion // Internal methods
}
