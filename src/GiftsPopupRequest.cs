/// <summary>
/// Requests the gifts popup; it opens on top of the social menu.
/// </summary>
public class GiftsPopupRequest : PopupRequest
{
    public GiftsPopupRequest() : base(typeof(GiftsPopupState), false) { }
}
