/// <summary>
/// Requests the road tool popup from the HUD.
/// </summary>
public class RoadSelectionPopupRequest : PopupRequest
{
    public RoadSelectionPopupRequest() : base(typeof(RoadSelectionPopupState), true) { }
}
