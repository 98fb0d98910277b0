/*
 * Opens the bulldozer queue popup by gathering every scene building that is demolishing or waiting
 * to be demolished, ordering them by time until destroyed, and handing the list to the view.
 * Speedup asks for confirmation first. Only after the currency spend succeeds does it record stats
 * and finish all demolitions at once.
 */
using System.Collections.Generic;

using UnityEngine;

using CIG.Translation;

using LanvoRix;

public class BulldozerQueuePopupState : PopupBaseState
{
    public int maxQueueSize = 20;

    public override void OpenPopup(PopupRequest request)
    {
        base.OpenPopup(request);

        List<Building> demolitionList = new List<Building>();

        Destroyer destroyer = IsometricIsland.Current.destroyer;

        foreach (Building building in UnityEngine.Object.FindObjectsOfType<Building>())
        {
            if (building.State == BuildingState.Demolishing || building.State == BuildingState.WaitingForDemolishing)
                demolitionList.Add(building);
        }

        // Each time is looked up once before sorting, so the comparer reads fixed values instead
        // of calling the destroyer on every comparison, and it cannot see times shift mid-sort.
        Dictionary<Building, double> demolishTimeOf = new Dictionary<Building, double>();
        foreach (Building building in demolitionList)
        {
            demolishTimeOf[building] = destroyer.GetTimeTillDestroyed(building);
        }

        // Ascending order puts the building destroyed soonest first.
        demolitionList.Sort((a, b) => demolishTimeOf[a] < demolishTimeOf[b] ? -1 : demolishTimeOf[a] > demolishTimeOf[b] ? 1 : 0);

        ((BulldozerQueuePopupView)View).SetupView(demolitionList);
    }

    public void Speedup(Currencies cost)
    {
        // Show a popup warning that speedup will cost X amount
        PopupManager.Instance.RequestPopup(new GenericPopupRequest(
            Localization.Key("speedup"),
            Localization.Format(Localization.Key("speedup_for"),  CIGUtilities.LocalizedString(cost)),
            Localization.Key("ok"),
            Localization.Key("not_now"),
            null,
            () =>
            {
                // This popup closes before the spend, whatever the spend's outcome.
                ClosePopup();

                IXBERO.Core.SingletonMonobehaviour<GameState>.InstanceAs<CIGGameState>().SpendCurrencies(cost, (bool ok, Currencies spent) => {
                    if (ok)
                    {
                        // Cash is rounded to whole units for the stats, so 12.6 records 13.
                        int cashSpent = Mathf.RoundToInt((float)cost.GetValue("Cash"));
                        IXBERO.Core.SingletonMonobehaviour<GameStats>.InstanceAs<CIGGameStats>().AddSpeedupExecuted(0);
                        IXBERO.Core.SingletonMonobehaviour<GameStats>.InstanceAs<CIGGameStats>().AddCashSpent_BulldozerQueue(cashSpent);

                        CityIsland.Current.isometricIsland.destroyer.FinishAll();
                    }
                });
            },
            null,
            null,
            true,
            false
        ));
    }
}
