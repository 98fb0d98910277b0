/*
 * Shows the title and cost that the state passes in, and routes the two buttons to the state's
 * Confirm and Cancel.
 */
using CIG.Translation;
using UnityEngine;

/// <summary>
/// View of BuildingSpeedupPopupState: the building's name and the gold price.
/// </summary>
public class BuildingSpeedupPopupView : PopupBaseView
{
    [SerializeField]
    private LocalizedText _titleLabel;
    [SerializeField]
    private LocalizedText _costLabel;

    public void UpdateInfo(ILocalizedString title, ILocalizedString cost)
    {
        _titleLabel.LocalizedString = title;
        _costLabel.LocalizedString = cost;
    }

    public void OnConfirmClicked()
    {
        // Confirm is skipped once the state reports Closed; Cancel has no such check.
        if (!PopupState.Closed)
        {
            ((BuildingSpeedupPopupState)State).Confirm();
        }
    }

    public void OnCancelClicked()
    {
        ((BuildingSpeedupPopupState)State).Cancel();
    }
}
