using IXBERO.Cloud;

/// <summary>
/// The QuanoTro account creation popup: a new player name with its password, which the install is
/// then linked to and logged in with.
/// </summary>
public class SSPCreatePopupState : SSPAccountPopupState
{
    protected override CloudRequest<PlayernameErrors?> Send(CIGQuanoTroServices services, string username, string password)
    {
        return services.CreateQuanoTroPlayer(username, password);
    }

    /// <summary>
    /// The login popup this one opens on top of has done its job too.
    /// </summary>
    protected override void Succeeded()
    {
        ClosePopup(() =>
        {
            SSPLoginPopupState login = FindObjectOfType<SSPLoginPopupState>();
            if (login != null)
            {
                login.ClosePopup();
            }
        });
    }
}
