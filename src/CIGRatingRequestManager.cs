/*
 * Fits the two-stage rating request flow to this game. The base class gets the app identifier and
 * fixed values, then asks this class whether now is a good moment to prompt and shows its popups
 * through PopupManager.
 */
using CIG.Translation;
using IXBERO.Core;
using LanvoRix;
using UnityEngine;

public class CIGRatingRequestManager : DefaultTwoStageRatingRequestManager
{
    public CIGRatingRequestManager(MonoBehaviour anyMonobehaviour, INativeBindings nativeBindings, Messenger messenger) :
    base(anyMonobehaviour, nativeBindings, messenger, SingletonMonobehaviour<CIGGameConstants>.Instance.AppIdentifier, 15019,
        "Town City - Village Building Sim Paradise Game 4 U")
    {
    }

    /// <summary>
    /// Prompting is allowed only when the island, popup manager and world map controller all exist,
    /// no popup is showing, no building or road placement is in progress, and the world map is
    /// hidden.
    /// </summary>
    protected override bool IsRatingRequestPopupConvenient
    {
        get
        {
            CityIsland island = CityIsland.Current;
            PopupManager popupManager = SingletonMonobehaviour<PopupManager>.InstanceIfAvailable;
            WorldMapController worldMapController = SingletonMonobehaviour<WorldMapController>.InstanceIfAvailable;

            bool isMissingProperConvenienceCheckParameters =
            (island == null || popupManager == null || worldMapController == null);
            if (isMissingProperConvenienceCheckParameters)
            {
                // default value.
                return false;
            }

            bool isPopupShowing = popupManager.IsShowingPopup;
            // Building placement and road building are both checked, so either one being active
            // blocks the prompt.
            bool isBuilding = island.isometricIsland.Builder.IsBuilding || island.isometricIsland.RoadBuilder.IsBuildingRoad;

            bool isWorldMapShowing = worldMapController.IsWorldMapVisible;

            return !(isPopupShowing || isBuilding || isWorldMapShowing);
        }
    }

    protected override void ShowPopup(ILocalizedString title, ILocalizedString description,
        ILocalizedString yesButtonText, ILocalizedString noButtonText,
        Sprite popupIcon, System.Action yesButtonAction, System.Action noButtonAction,
        System.Action dissmissAction, bool dismissable = true)
    {
        // When PopupManager is unavailable nothing is shown and none of the three callbacks runs.
        if (!SingletonMonobehaviour<PopupManager>.IsAvailable)
        {
            Debug.LogError("[CIGRatingReuestManager] Failed to show popup: PopupManager was unavailable.");
            return;
        }

        // The request passes forceShow: true, unlike the level-up offer, which passes false.
        SingletonMonobehaviour<PopupManager>.Instance.RequestPopup(
            new GenericPopupRequest(title, description, yesButtonText, noButtonText,
                popupIcon, yesButtonAction, noButtonAction,
                dissmissAction, dismissable, forceShow: true));
    }
}
