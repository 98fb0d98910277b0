/*
 * Shows the speedup price for the building in the request. On Confirm it closes the popup, spends
 * that gold once the close has finished, and then finishes the upgrade.
 */
using CIG.Translation;
using IXBERO.Core;
using LanvoRix;

/// <summary>
/// Offers to finish one building's upgrade at once for gold.
/// </summary>
public class BuildingSpeedupPopupState : PopupBaseState
{
    private CIGBuilding _building;

    private Currencies Cost
    {
        // The remaining time is cut to whole seconds before pricing, so 90.7 s is priced as 90 s.
        // Every read recomputes the cost, so Confirm spends the price for the time left when it
        // runs, not the price shown at opening.
        get { return new Currencies("Gold", GoldCostUtility.GetSpeedupCostGoldForSeconds((int)_building.UpgradeTimeLeft)); }
    }

    public override void OpenPopup(PopupRequest request)
    {
        base.OpenPopup(request);

        // The request must be a BuildingSpeedupPopupRequest, or the cast throws.
        _building = ((BuildingSpeedupPopupRequest)request).Building;
        ((BuildingSpeedupPopupView)View).UpdateInfo(_building.LocalName, CIGUtilities.LocalizedString(Cost));
    }

    public void Confirm()
    {
        // The callbacks run after the popup closes and read these locals, so a later OpenPopup
        // that sets _building again cannot redirect this purchase.
        CIGBuilding building = _building;
        Currencies cost = Cost;
        ClosePopup(() => SingletonMonobehaviour<GameState>.InstanceAs<CIGGameState>().SpendCurrencies(cost, (success, spent) =>
        {
            // CanSpeedup is checked again after payment because the upgrade may have ended in the
            // meantime; a failed payment finishes nothing.
            if (success && building.CanSpeedup)
            {
                building.FinishUpgrade();
            }
        }));
    }

    public void Cancel()
    {
        ClosePopup();
    }
}
