/*
 * Mirrors the chosen road tool with highlight objects and forwards each button click to
 * RoadSelectionPopupState.
 */
using UnityEngine;

/// <summary>
/// View of RoadSelectionPopupState: one button per road tool, the selected one highlighted.
/// </summary>
public class RoadSelectionPopupView : PopupBaseView
{
    [SerializeField]
    private GameObject _roadSelected;
    [SerializeField]
    private GameObject _walkwaySelected;
    [SerializeField]
    private GameObject _riverSelected;
    [SerializeField]
    private GameObject _demolishSelected;

    public void SetButtonSelected(CIGEnums.RoadType roadType)
    {
        // Each highlight is on only for its own value, with RoadType.None meaning demolish; any
        // other value leaves all four off.
        _roadSelected.SetActive(roadType == CIGEnums.RoadType.Road);
        _walkwaySelected.SetActive(roadType == CIGEnums.RoadType.Walkway);
        _riverSelected.SetActive(roadType == CIGEnums.RoadType.River);
        _demolishSelected.SetActive(roadType == CIGEnums.RoadType.None);
    }

    /// <summary>
    /// Passes true to RoadClicked, while the other buttons call their state methods with no
    /// argument.
    /// </summary>
    public void OnRoadClicked()
    {
        ((RoadSelectionPopupState)State).RoadClicked(true);
    }

    public void OnWalkwayClicked()
    {
        ((RoadSelectionPopupState)State).WalkwayClicked();
    }

    public void OnRiverClicked()
    {
        ((RoadSelectionPopupState)State).RiverClicked();
    }

    public void OnDemolishClicked()
    {
        ((RoadSelectionPopupState)State).DemolishClicked();
    }

    /// <summary>
    /// Confirming is left to the state; this view keeps no selection of its own.
    /// </summary>
    public void OnConfirmClicked()
    {
        ((RoadSelectionPopupState)State).ConfirmClicked();
    }
}
