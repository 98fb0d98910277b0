/// <summary>
/// Requests the language popup; it opens on top of the settings popup.
/// </summary>
public class LanguagePopupRequest : PopupRequest
{
    public LanguagePopupRequest() : base(typeof(LanguagePopupState), false) { }
}
