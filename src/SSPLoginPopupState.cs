using IXBERO.Cloud;
using IXBERO.Core;

/// <summary>
/// The QuanoTro account popup for a player who is not logged in: a login with an existing player
/// name, which links the install to it, or the way to the account creation popup.
/// </summary>
public class SSPLoginPopupState : SSPAccountPopupState
{
    public void OpenCreateAccount()
    {
        SingletonMonobehaviour<PopupManager>.Instance.RequestPopup(new SSPCreatePopupRequest());
    }

    protected override CloudRequest<PlayernameErrors?> Send(CIGQuanoTroServices services, string username, string password)
    {
        return services.LoginQuanoTroPlayer(username, password);
    }
}
