/// <summary>
/// Requests the starter deals popup from the HUD.
/// </summary>
public class StarterDealsPopupRequest : PopupRequest
{
    public StarterDealsPopupRequest() : base(typeof(StarterDealsPopupState), true) { }
}
