/*
 * Abstract base for queue popups that list buildings with running timers. SetupView destroys the
 * old list items, asks the subclass to create new ones, and then calls SetupTimersAndListData at
 * once and every second after that. Subclasses supply the items, the speedup cost and the list
 * refresh. _items is kept index-aligned with each subclass's own data list. Open pushes an
 * unlimited-FPS request and Close pops it, so the two calls must stay paired.
 */
using System.Collections.Generic;
using IXBERO.Core;
using LanvoRix;
using UnityEngine;
using UnityEngine.UI;

public abstract class BuildDemolishPopupView : PopupBaseView
{
  [SerializeField]
  protected LocalizedText _speedupCostLabel;
  [SerializeField]
  protected CurrencyButton _speedupButton;
  [SerializeField]
  protected LayoutGroup _itemLayoutGroup;
  [SerializeField]
  protected BuildDemolishItem _itemPrefab;
  [SerializeField]
  protected GameObject _nothingHereContainer;

  public abstract void OnSpeedupClicked();

  protected abstract BuildDemolishItem CreateItem(int index);
  protected abstract Currencies SpeedupCost(out int totalTime);
  protected abstract void UpdateListData();

  protected List<BuildDemolishItem> _items = new List<BuildDemolishItem>();

  protected void SetupView(int itemCount)
  {
    RemoveAllItems();
    CreateItems(itemCount);

    // The method is named by a string, so it must match SetupTimersAndListData exactly. A delay of
    // 0 runs it right away and an interval of 1 repeats it each second until Close cancels it.
    InvokeRepeating("SetupTimersAndListData", 0, 1);
  }

  public override void Open()
  {
    base.Open();

    FPSLimiter.Instance.PushUnlimitedFPSRequest(this);
  }

  public override void Close()
  {
    FPSLimiter.Instance.PopUnlimitedFPSRequest(this);

    CancelInvoke("SetupTimersAndListData");

    base.Close();
  }

  protected void SetupTimersAndListData()
  {
    SetupTimers();
    UpdateListData();
  }

  private void CreateItems(int count)
  {
    for (int i = 0; i < count; i++)
    {
      _items.Add(CreateItem(i));
    }
  }

  private void RemoveAllItems()
  {
    // The item count is read once before the loop, and the list is cleared only after every item's
    // GameObject has been destroyed.
    for (int i = _items.Count, j = 0; j < i; j++)
    {
      Destroy(_items[j].gameObject);
    }

    _items.Clear();
  }

  void SetupTimers()
  {
    int totalTime;
    Currencies speedupCost = SpeedupCost(out totalTime);
    SetupTimersImpl(totalTime, speedupCost);
  }

  void SetupTimersImpl(int totalTime, Currencies speedupCost)
  {
    // When no time is left, the speedup button is disabled and the label shows 0.
    if (totalTime > 0)
    {
      _speedupButton.Interactable = true;
      // The label shows the larger of the Cash and Gold values, so it works for either currency a
      // subclass returns. For example, Cash 0 and Gold 40 shows 40.
      _speedupCostLabel.LocalizedString = CIG.Translation.Localization.Integer(System.Math.Max(speedupCost.GetValue("Cash"), speedupCost.GetValue("Gold")));
    }
    else
    {
      _speedupButton.Interactable = false;
      _speedupCostLabel.LocalizedString = CIG.Translation.Localization.Integer(0);
    }
  }

  /// <summary>
  /// Returns -1 for a missing, untiled or destroyed building, or for one that has no running timer.
  /// Otherwise it returns the longest remaining construction, demolish or upgrade time, truncated
  /// to whole seconds; for example, demolish 12.7 and construction 0 give 12.
  /// </summary>
  protected int BuildingTimeleft(Building building)
  {
    if (building == null || building.tile == null || building.tile.status == GridTile.Status.Destroyed)
      return -1;

    double time = System.Math.Max(building.ConstructionTimeLeft, building.DemolishTimeLeft);
    if (building is CIGBuilding)
    {
      // A CIGBuilding in the Normal state still counts while it is upgrading, so its upgrade timer
      // is included.
      if (building.State == BuildingState.Normal && !((CIGBuilding)building).IsUpgrading)
        return -1;

      time = System.Math.Max(time, ((CIGBuilding)building).UpgradeTimeLeft);
    }
    else
    {
      if (building.State == BuildingState.Normal)
        return -1;
    }

    return (int)time;
  }
}
