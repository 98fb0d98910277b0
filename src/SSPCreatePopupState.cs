/// <summary>
/// The QuanoTro account creation popup. The UI has no text entry, so it only shows its text and
/// closes.
/// </summary>
public class SSPCreatePopupState : PopupBaseState
{
}
