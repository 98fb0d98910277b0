using CIG.Translation;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The name and password form of the QuanoTro account popups, with a text that tells how the last
/// try went.
/// </summary>
public abstract class SSPAccountPopupView : PopupBaseView
{
    [SerializeField]
    private InputField _usernameField;
    [SerializeField]
    private InputField _passwordField;
    [SerializeField]
    private Button _submitButton;
    [SerializeField]
    private LocalizedText _messageLabel;

    public void ClearForm()
    {
        _usernameField.text = string.Empty;
        _passwordField.text = string.Empty;
        SetBusy(false);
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
        _submitButton.interactable = !busy;
        if (busy)
        {
            ShowMessage(Localization.Key("social_loading"));
        }
    }

    protected void Submit()
    {
        ((SSPAccountPopupState)State).Submit(_usernameField.text, _passwordField.text);
    }
}
