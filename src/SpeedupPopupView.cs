using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Speedup popup view.
/// </summary>
public class SpeedupPopupView : PopupBaseView
{
	[SerializeField]
	private Text _costLabel = null;

	///---------------------------------------------------------------------------------------------
	// ON CLICK EVENT HANDLERS
	///---------------------------------------------------------------------------------------------

	/// <summary>
	/// Executes the confirm clicked action.
	/// </summary>
	public void OnConfirmClicked()
	{
		// Guards against clicks that arrive after the popup has started closing, such as a double
		// tap.
		if (!PopupState.Closed)
		{
			((SpeedupPopupState)State).Confirm();
		}
	}

	/// <summary>
	/// Executes the cancel clicked action.
	/// </summary>
	public void OnCancelClicked()
	{
		if (!PopupState.Closed)
		{
			((SpeedupPopupState)State).Cancel();
		}
	}
    /// <summary>
    /// Shows the gold cost from SpeedupPopupState.Enter.
    /// </summary>
    public void UpdateInfo(string cost)
    {
        _costLabel.text = cost;
    }

}
