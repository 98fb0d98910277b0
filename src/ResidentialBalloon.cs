using IXBERO.Core;
using System;
using UnityEngine;
using LanvoRix;

/// <summary>
/// Residential balloon
/// </summary>
[Serializable]
public class ResidentialBalloon : Balloon
{
    #region Balloon implementation
    /// <summary>
    /// Gets the balloon mission type.
    /// </summary>
    public override CIGEnums.SpeechBalloonType MissionType
    {
        get { return CIGEnums.SpeechBalloonType.Residential; }
    }

    /// <summary>
    /// Gets whether this balloon can be spawned.
    /// </summary>
    public override bool IsAvailable
    {
        get
        {
            if (!base.IsAvailable)
                return false;

            // Spawns only when jobs exceed housing by at least 5. For example, jobs 30 with
            // housing 25 qualifies, but housing 26 does not. The base check must pass first.
            return (islandState.Jobs - islandState.Housing) >= 5;
        }
    }

    /// <summary>
    /// Called when the player clicks the icon.
    /// </summary>
    public override void OnIconClicked(BalloonView balloonView)
    {
        // Call the base method
        base.OnIconClicked(balloonView);

        // Show the prompting popup
        ShowPopup("feedback_build_residential_buildings", UISpriteAssetCollection.Instance.GetAsset(CIGEnums.UISpriteType.CitizensIcon));
    }
    #endregion

    protected override void PopupAction()
    {
        // Go to the shop (Residential tab)
        PopupManager.Instance.RequestPopup(new ShopPopupRequest(CIGEnums.ShopMenuTabs.Residential, false));
    }
}
