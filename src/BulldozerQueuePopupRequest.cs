/// <summary>
/// Requests the demolition (bulldozer) queue popup from the HUD.
/// </summary>
public class BulldozerQueuePopupRequest : PopupRequest
{
    public BulldozerQueuePopupRequest() : base(typeof(BulldozerQueuePopupState), true) { }
}
