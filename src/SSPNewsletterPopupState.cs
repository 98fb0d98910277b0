/*
 * Checks the address lightly, then runs one POST at a time through CloudRequestRunner, and the
 * view shows a busy state while it waits. The result picks a localized message: no internet, a
 * general error, or thanks with the form cleared.
 */
using System.Collections;
using System.Collections.Generic;
using CIG.Translation;
using IXBERO.Cloud;
using IXBERO.Core;

/// <summary>
/// The newsletter popup of the social menu: it collects the player's e-mail address and sends it,
/// with the install and the player name, to the player name server's newsletter list.
/// </summary>
public class SSPNewsletterPopupState : PopupBaseState
{
    private const string ServerUrl = "https://usernames.example";
    private const string SubscribeCall = "{0}/newsletter";
    /// <summary>
    /// The build number CIGQuanoTroServices gives its controllers.
    /// </summary>
    private const string BuildVersion = "15019";

    private bool _sending;

    private SSPNewsletterPopupView NewsletterView
    {
        get { return (SSPNewsletterPopupView)View; }
    }

    public override void OpenPopup(PopupRequest request)
    {
        base.OpenPopup(request);

        // Each opening starts with an empty form.
        NewsletterView.ClearForm();
    }

    public void Subscribe(string email)
    {
        // Clicks while a request is running are ignored; SubscribeRoutine sets _sending and clears
        // it when the request returns.
        if (_sending)
        {
            return;
        }
        // Only requires an "@" after at least one character: "a@b" passes, while "@b" and "ab"
        // fail.
        if (string.IsNullOrEmpty(email) || email.IndexOf('@') < 1)
        {
            NewsletterView.ShowMessage(Localization.Key("newsletter_invalid_email"));
            return;
        }

        CloudRequestRunner.StartCoroutine(SubscribeRoutine(email));
    }

    private IEnumerator SubscribeRoutine(string email)
    {
        // Without the services, the install and player name are sent as empty strings and the game
        // id is null.
        CIGQuanoTroServices services = SingletonMonobehaviour<CIGQuanoTroServices>.InstanceIfAvailable;
        var data = new Dictionary<string, object>
        {
            { "email", email },
            { "installUuid", services != null ? services.GetInstallUuid() : string.Empty },
            { "playerName", services != null ? services.GetPlayerName() : string.Empty }
        };

        _sending = true;
        NewsletterView.SetBusy(true);
        ApiRequest request = ApiRequest.Post(string.Format(SubscribeCall, ServerUrl), data, BuildVersion, services != null ? services.quanoTroGameId : null);
        yield return request;
        // Cleared before the result is read, so the player can try again after a failed request.
        _sending = false;
        NewsletterView.SetBusy(false);

        if (request.Error != null)
        {
            NewsletterView.ShowMessage(Localization.Key(request.Error.NoInternet ? "no_internet_connection" : "SSP_ERROR"));
        }
        else
        {
            NewsletterView.ClearForm();
            NewsletterView.ShowMessage(Localization.Key("newsletter_thanks"));
        }
    }
}
