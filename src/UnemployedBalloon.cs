using IXBERO.Core;
using System;
using UnityEngine;
using LanvoRix;

/// <summary>
/// Unemployed balloon
/// </summary>
[Serializable]
public class UnemployedBalloon : Balloon
{
    #region Balloon implementation
    /// <summary>
    /// Gets the balloon mission type.
    /// </summary>
    public override CIGEnums.SpeechBalloonType MissionType
    {
        get { return CIGEnums.SpeechBalloonType.Unemployed; }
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

            // Spawns only when population exceeds jobs by at least 5. For example, population 50
            // with jobs 45 qualifies, but jobs 46 does not.
            return (islandState.Population - islandState.Jobs) >= 5;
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
        ShowPopup("feedback_build_commercial_buildings", UISpriteAssetCollection.Instance.GetAsset(CIGEnums.UISpriteType.JobsIcon));
    }
    #endregion

    protected override void PopupAction()
    {
        // Go to the shop (Commercial tab)
        PopupManager.Instance.RequestPopup(new ShopPopupRequest(CIGEnums.ShopMenuTabs.Commercial, false));
    }
}
