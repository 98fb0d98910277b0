/// <summary>
/// Requests the QuanoTro login popup; it opens on top of the social menu.
/// </summary>
public class SSPLoginPopupRequest : PopupRequest
{
    public SSPLoginPopupRequest() : base(typeof(SSPLoginPopupState), false) { }
}
