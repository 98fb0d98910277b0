/*
 * Popup state for choosing what the island's road builder lays down. Each button starts the
 * builder with its own prefab and highlights the matching type in the view, while closing cancels
 * any road in progress. Opening the popup starts with plain road selected.
 */
using UnityEngine;
using LanvoRix;

public class RoadSelectionPopupState : PopupBaseState
{
    [SerializeField]
    private Road _roadPrefab;

    [SerializeField]
    private Road _walkwayPrefab;

    [SerializeField]
    private Road _riverPrefab;

    public override void OpenPopup(PopupRequest request)
    {
        base.OpenPopup(request);

        // Passes false so the default selection made on opening plays no click sound.
        RoadClicked(false);
    }

    public override void ClosePopup(System.Action callback, bool animate, bool synchronous)
    {
        // The road is cancelled before the base close so the builder does not stay in road mode
        // after the popup is gone.
        CityIsland.Current.isometricIsland.RoadBuilder.CancelRoad();
        base.ClosePopup(callback, animate, synchronous);
    }

    public void RoadClicked(bool playSound)
    {
        if (playSound)
        {
            CIGAudioManager.Instance.PlayClip(CIGEnums.Clip.ButtonClick);
        }
        CityIsland.Current.isometricIsland.RoadBuilder.BeginRoad(_roadPrefab);
        (View as RoadSelectionPopupView).SetButtonSelected(CIGEnums.RoadType.Road);
    }

    public void WalkwayClicked()
    {
        CIGAudioManager.Instance.PlayClip(CIGEnums.Clip.ButtonClick);
        CityIsland.Current.isometricIsland.RoadBuilder.BeginRoad(_walkwayPrefab);
        (View as RoadSelectionPopupView).SetButtonSelected(CIGEnums.RoadType.Walkway);
    }

    public void RiverClicked()
    {
        CIGAudioManager.Instance.PlayClip(CIGEnums.Clip.ButtonClick);
        CityIsland.Current.isometricIsland.RoadBuilder.BeginRoad(_riverPrefab);
        (View as RoadSelectionPopupView).SetButtonSelected(CIGEnums.RoadType.River);
    }

    public void DemolishClicked()
    {
        CIGAudioManager.Instance.PlayClip(CIGEnums.Clip.ButtonClick);
        // Demolish passes no prefab and sets the view's selection to None.
        CityIsland.Current.isometricIsland.RoadBuilder.BeginRoad(null);
        (View as RoadSelectionPopupView).SetButtonSelected(CIGEnums.RoadType.None);
    }

    public void ConfirmClicked()
    {
        ClosePopup();
    }
}
