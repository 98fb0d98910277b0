/// <summary>
/// View of SSPLoginPopupState.
/// </summary>
public class SSPLoginPopupView : SSPAccountPopupView
{
    public void OnLoginClicked()
    {
        Submit();
    }

    /// <summary>
    /// Opening account creation goes through the state, which must be an SSPLoginPopupState for the
    /// cast to succeed.
    /// </summary>
    public void OnCreateAccountClicked()
    {
        ((SSPLoginPopupState)State).OpenCreateAccount();
    }
}
