using CIG.Translation;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// View of SSPNewsletterPopupState: the e-mail field, the subscribe button and a text for the
/// outcome.
/// </summary>
public class SSPNewsletterPopupView : PopupBaseView
{
    [SerializeField]
    private InputField _emailField;
    [SerializeField]
    private Button _subscribeButton;
    [SerializeField]
    private LocalizedText _messageLabel;

    public void ClearForm()
    {
        _emailField.text = string.Empty;
        _subscribeButton.interactable = true;
        ShowMessage(null);
    }

    /// <summary>
    /// Null hides the text.
    /// </summary>
    public void ShowMessage(ILocalizedString message)
    {
        _messageLabel.gameObject.SetActive(message != null);
        if (message != null)
        {
            _messageLabel.LocalizedString = message;
        }
    }

    /// <summary>
    /// While the server answers, the form says so and cannot be sent again.
    /// </summary>
    public void SetBusy(bool busy)
    {
        _subscribeButton.interactable = !busy;
        if (busy)
        {
            ShowMessage(Localization.Key("social_loading"));
        }
    }

    public void OnSubscribeClicked()
    {
        ((SSPNewsletterPopupState)State).Subscribe(_emailField.text);
    }
}
