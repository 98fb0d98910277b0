/// <summary>
/// Requests the speed-up-everything popup from the HUD.
/// </summary>
public class SpeedupPopupRequest : PopupRequest
{
    public SpeedupPopupRequest() : base(typeof(SpeedupPopupState), true) { }
}
