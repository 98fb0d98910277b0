/// <summary>
/// Requests the construction (crane) queue popup from the HUD.
/// </summary>
public class CraneQueuePopupRequest : PopupRequest
{
    public CraneQueuePopupRequest() : base(typeof(CraneQueuePopupState), true) { }
}
