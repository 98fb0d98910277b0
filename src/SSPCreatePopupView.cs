/// <summary>
/// View of SSPCreatePopupState.
/// </summary>
public class SSPCreatePopupView : SSPAccountPopupView
{
    public void OnCreateClicked()
    {
        Submit();
    }
}
