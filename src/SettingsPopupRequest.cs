/// <summary>
/// Requests the settings popup from the HUD.
/// </summary>
public class SettingsPopupRequest : PopupRequest
{
    public SettingsPopupRequest() : base(typeof(SettingsPopupState), true) { }
}
