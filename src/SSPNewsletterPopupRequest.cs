/// <summary>
/// Requests the newsletter popup; it opens on top of the social menu.
/// </summary>
public class SSPNewsletterPopupRequest : PopupRequest
{
    public SSPNewsletterPopupRequest() : base(typeof(SSPNewsletterPopupState), false) { }
}
