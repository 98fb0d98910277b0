using IXBERO.Core;

/// <summary>
/// The QuanoTro account popup for a player who is not logged in. The UI has no text entry, so it
/// offers no login form; its button leads to the account creation popup.
/// </summary>
public class SSPLoginPopupState : PopupBaseState
{
    public void OpenCreateAccount()
    {
        SingletonMonobehaviour<PopupManager>.Instance.RequestPopup(new SSPCreatePopupRequest());
    }
}
