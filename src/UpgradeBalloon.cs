using System;
using System.Linq;
using IXBERO.Core.Utilities;
using QUAMEZA.ExtensionMethods;
using IXBERO.Core;
using UnityEngine;
using LanvoRix;

/// <summary>
/// Upgrade balloon.
/// </summary>
[Serializable]
public class UpgradeBalloon : Balloon
{
    /// <summary>
    /// A potential residential building (if any).
    /// </summary>
    CIGBuilding _residentialBuilding;

    #region Balloon implementation
    /// <summary>
    /// Gets the balloon mission type.
    /// </summary>
    public override CIGEnums.SpeechBalloonType MissionType
    {
        get { return CIGEnums.SpeechBalloonType.Upgrade; }
    }

    /// <summary>
    /// Gets whether this balloon can be spawned.
    /// </summary>
    public override bool IsAvailable
    {
        // This getter has a side effect: it picks _residentialBuilding, which OnIconClicked and
        // PopupAction then use. It must be evaluated before the icon is clicked.
        get
        {
            if (!base.IsAvailable)
                return false;

            // Get one residential building that can be upgraded at random
            var towers = FindObjectsOfType<CIGResidentialBuilding>().ToList();
            // Shuffled so that a random eligible tower is chosen instead of always the first one
            // found.
            towers.Shuffle();
            // Cleared before the search so a building picked by an earlier check is not kept when
            // none qualifies now.
            _residentialBuilding = null;

            for (int i = 0, count = towers.Count; i < count; i++)
            {
                var building = towers[i];
                // Only towers at level 0 that are in the normal state and not upgrading qualify.
                if ((building.State == BuildingState.Normal) && // Not placing or upgrading
                    (building.CurrentLevel == 0) &&  // Not already upgraded
                    (!building.IsUpgrading)) // Not yet upgrading
                {
                    _residentialBuilding = building; // Found one
                    return true;
                }
            }
            return false;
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
        ShowPopup("feedback_upgrade_home", _residentialBuilding.tile.spriteRenderer.sprite);
    }
    #endregion

    protected override void PopupAction()
    {
        // Priority is to show the upgrade popup
        if (_residentialBuilding != null && island != null)
        {
            // Centers the view on the tower before opening its upgrade popup.
            island.input.CenterViewOn(_residentialBuilding.tile.gameObject, true);
            PopupManager.Instance.RequestPopup(new BuildingPopupRequest(_residentialBuilding, CIGEnums.BuildingPopupContent.Upgrade));
        }
    }
}
