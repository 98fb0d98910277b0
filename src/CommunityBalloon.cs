using IXBERO.Core;
using System;
using UnityEngine;
using LanvoRix;

/// <summary>
/// Community balloon
/// </summary>
[Serializable]
public class CommunityBalloon : Balloon
{
    #region Balloon implementation
    /// <summary>
    /// Gets the balloon mission type.
    /// </summary>
    public override CIGEnums.SpeechBalloonType MissionType
    {
        get { return CIGEnums.SpeechBalloonType.Community; }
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

            // Spawns only when housing exceeds happiness by at least 5. For example, housing 40
            // with happiness 35 qualifies, but happiness 36 does not. The base availability check
            // runs first, so island stats are only read when it passes.
            return (islandState.Housing - islandState.Happiness) >= 5;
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
        ShowPopup("feedback_build_community_buildings", UISpriteAssetCollection.Instance.GetAsset(CIGEnums.UISpriteType.HappinessIcon));
    }
    #endregion

    protected override void PopupAction()
    {
        // Go to the shop (Community tab)
        PopupManager.Instance.RequestPopup(new ShopPopupRequest(CIGEnums.ShopMenuTabs.Community, false));
    }
}
