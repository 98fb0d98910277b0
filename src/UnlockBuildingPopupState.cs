using IXBERO.Core;
using LanvoRix;

/// <summary>
/// The popup of an unlock building: what it opens up, and buttons to activate or upgrade it (or
/// to do so at once for gold) and, once active, to travel to the island it unlocks.
/// </summary>
public class UnlockBuildingPopupState : PopupBaseState
{
    private CIGUnlockBuilding _building;

    public override void OpenPopup(PopupRequest request)
    {
        base.OpenPopup(request);

        _building = ((UnlockBuildingPopupRequest)request).Building;
        ((UnlockBuildingPopupView)View).UpdateInfo(_building.LocalName, _building.InfoText(), _building.UpgradeCost, _building.UpgradeImmediatelyCost, _building.Activated, _building.CanUpgrade);
    }

    /// <summary>
    /// Starts the activation or upgrade, or explains why it cannot start yet.
    /// </summary>
    public void Upgrade()
    {
        CIGUnlockBuilding building = _building;
        if (building.CanUpgrade)
        {
            ClosePopup(() => building.StartUpgrade());
        }
        else
        {
            ShowReasonWhyCantUpgrade();
        }
    }

    public void UpgradeImmediately()
    {
        CIGUnlockBuilding building = _building;
        if (building.CanUpgrade)
        {
            ClosePopup(() => building.UpgradeImmediately());
        }
        else
        {
            ShowReasonWhyCantUpgrade();
        }
    }

    public void GoToIsland()
    {
        Island island = _building.unlocksIsland;
        ClosePopup(() => SingletonMonobehaviour<WorldMapController>.Instance.LoadIsland(island));
    }

    private void ShowReasonWhyCantUpgrade()
    {
        var reason = _building.ReasonWhyCantUpgrade();
        if (reason != null)
        {
            SingletonMonobehaviour<PopupManager>.Instance.RequestPopup(GenericPopupRequest.GetInfoPopup(_building.LocalName, reason, null, true, false));
        }
    }
}
