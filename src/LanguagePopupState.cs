/// <summary>
/// Lists the available languages; choosing one switches the game to it and closes the popup.
/// </summary>
public class LanguagePopupState : PopupBaseState
{
    public void SelectLanguage(CIG.Translation.Localization.Culture culture)
    {
        ClosePopup(() => CIGSettings.Instance.SwitchLanguage(culture.Identifier));
    }
}
