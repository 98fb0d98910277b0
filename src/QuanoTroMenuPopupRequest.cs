/// <summary>
/// Requests the social (QuanoTro) menu from the HUD.
/// </summary>
public class QuanoTroMenuPopupRequest : PopupRequest
{
    public QuanoTroMenuPopupRequest() : base(typeof(QuanoTroMenuPopupState), true) { }
}
