/*
 * Demolition queue popup. _buildingList stays index-aligned with the inherited _items. Each
 * refresh drops finished entries from the front of the queue, and speedup is priced in Cash per
 * pending building.
 */
using System.Collections.Generic;
using LanvoRix;
using UnityEngine;

public class BulldozerQueuePopupView : BuildDemolishPopupView
{
  private List<Building> _buildingList = new List<Building>();

  public void SetupView(List<Building> demolishList)
  {
    // The caller's list object is stored, not a copy. Close clears it, which empties the caller's
    // list too.
    _buildingList = demolishList;
    SetupView(demolishList.Count);
  }

  public override void Close()
  {
    _buildingList.Clear();
    base.Close();
  }

  public override void OnSpeedupClicked()
  {
    int totalTime;
    Currencies speedupCost = SpeedupCost(out totalTime);

    ((BulldozerQueuePopupState)State).Speedup(speedupCost);
  }

  public void RemoveQueuedBuilding(Building building)
  {
    // The building is expected to be in the list; if it is not found, index stays 0.
    int index = 0;
    for (int i = _buildingList.Count, j = 0; j < i; j++)
    {
      if (_buildingList[j] == building)
      {
        index = j;
        break;
      }
    }
    building.CancelDemolishment();
    IsometricIsland.Current.destroyer.CancelDestroyBuilding(building);
    Destroy(_items[index].gameObject);
    _items.RemoveAt(index);
    _buildingList.RemoveAt(index);

    // The timers and the empty-state container are refreshed at once instead of waiting for the
    // next one-second tick.
    SetupTimersAndListData();
  }

  protected override BuildDemolishItem CreateItem(int index)
  {
    var building = _buildingList[index];
    var item = Instantiate(_itemPrefab, _itemLayoutGroup.transform);
    item.SetBuilding(building);
    item.SetPopupView(this);
    return item;
  }

  protected override void UpdateListData()
  {
    // Only leading entries are removed: the loop stops at the first building that still has time
    // left, so a finished entry behind it stays until it reaches the front.
    while (_buildingList.Count > 0)
    {
      var timeLeft = BuildingTimeleft(_buildingList[0]);

      if (timeLeft <= 0)
      {
        Destroy(_items[0].gameObject);
        _items.RemoveAt(0);
        _buildingList.RemoveAt(0);
      }
      else
      {
        break;
      }
    }

    _nothingHereContainer.SetActive(_buildingList.Count == 0);
  }

  protected override Currencies SpeedupCost(out int totalTime)
  {
    totalTime = 0;
    int count = 0;

    foreach (var building in _buildingList)
    {
      int timeLeft = BuildingTimeleft(building);

      if (timeLeft > 0)
      {
        totalTime += timeLeft;
        ++count;
      }
    }
    YCoolSDK.Channel.Utils.Log("总时间:" + totalTime + "__" + count);
    // The price is a flat charge per pending building, the cash cost for 300 seconds each,
    // whatever the real time left. For example, 3 pending buildings cost 3 times that amount.
    // totalTime only decides whether the button is enabled.
    decimal cost = count * CIGBuilding.GetSpeedupCostCashForSeconds(300);
    return new Currencies("Cash", cost);
  }
}
