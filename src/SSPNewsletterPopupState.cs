/// <summary>
/// The newsletter popup of the social menu. It only shows its text and closes.
/// </summary>
public class SSPNewsletterPopupState : PopupBaseState
{
}
