using System.Collections;
using CIG.Translation;
using IXBERO.Cloud;
using IXBERO.Core;

/// <summary>
/// A QuanoTro account popup: it checks the name and password the player typed, sends them, and
/// closes once the server has taken them, or shows why not.
/// </summary>
public abstract class SSPAccountPopupState : PopupBaseState
{
    private bool _sending;

    protected SSPAccountPopupView AccountView
    {
        get { return (SSPAccountPopupView)View; }
    }

    public override void OpenPopup(PopupRequest request)
    {
        base.OpenPopup(request);

        AccountView.ClearForm();
    }

    public void Submit(string username, string password)
    {
        CIGQuanoTroServices services = SingletonMonobehaviour<CIGQuanoTroServices>.InstanceIfAvailable;
        if (services == null || _sending)
        {
            return;
        }
        if (!services.IsValidUsernameAndPassword(username, password))
        {
            AccountView.ShowMessage(Localization.Key("SSP_INVALID_USERNAME_OR_PASSWORD"));
            return;
        }

        StartCoroutine(SubmitRoutine(services, username, password));
    }

    protected abstract CloudRequest<PlayernameErrors?> Send(CIGQuanoTroServices services, string username, string password);

    private IEnumerator SubmitRoutine(CIGQuanoTroServices services, string username, string password)
    {
        _sending = true;
        AccountView.SetBusy(true);
        CloudRequest<PlayernameErrors?> request = Send(services, username, password);
        yield return request;
        _sending = false;
        AccountView.SetBusy(false);

        if (request.Error.HasValue)
        {
            PlayernameErrors error = request.Error.Value;
            AccountView.ShowMessage(error == PlayernameErrors.NoInternet ? Localization.Key("no_internet_connection") : services.LocalizeServerErrorCode(error));
        }
        else
        {
            AccountView.ShowMessage(null);
            Succeeded();
        }
    }

    /// <summary>
    /// The server took the name and password: the popup has done its job.
    /// </summary>
    protected virtual void Succeeded()
    {
        ClosePopup();
    }
}
