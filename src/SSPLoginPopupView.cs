/// <summary>
/// View of SSPLoginPopupState.
/// </summary>
public class SSPLoginPopupView : PopupBaseView
{
    public void OnCreateAccountClicked()
    {
        ((SSPLoginPopupState)State).OpenCreateAccount();
    }
}
