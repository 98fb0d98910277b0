/*
 * Construction queue popup built from the builder manager's BuildInfo entries. It keeps _buildList
 * index-aligned with _items and drops finished entries from the front on each one-second refresh.
 * When nothing is left it swaps the speedup button for a shop button. Speedup is priced in Gold.
 */
using System;
using System.Collections.Generic;
using CIG.Translation;
using LanvoRix;
using UnityEngine;

public class CraneQueuePopupView : BuildDemolishPopupView
{
  [SerializeField]
  private GameObject _shopButtonRoot;
  [SerializeField]
  private GameObject _speedupButtonRoot;

  private List<CIGBuilderManager.BuildInfo> _buildList = new List<CIGBuilderManager.BuildInfo>();

  public void SetupView(List<CIGBuilderManager.BuildInfo> buildingList)
  {
    _buildList = buildingList;
    SetupView(buildingList.Count);
  }

  public override void Close()
  {
    _buildList.Clear();
    base.Close();
  }

  public override void OnSpeedupClicked()
  {
    int totalTime;
    Currencies speedupCost = SpeedupCost(out totalTime);

    ((CraneQueuePopupState)State).Speedup(speedupCost);
  }

  public void OnGoToShopClicked()
  {
    ((CraneQueuePopupState)State).OpenShop();
  }

  protected override BuildDemolishItem CreateItem(int index)
  {
    var info = _buildList[index];
    var item = Instantiate(_itemPrefab, _itemLayoutGroup.transform);
    item.SetInfo(info);
    return item;
  }

  protected override void UpdateListData()
  {
    while (_buildList.Count > 0)
    {
      if (_buildList[0].IsFinished)
      {
        Destroy(_items[0].gameObject);
        _items.RemoveAt(0);
        _buildList.RemoveAt(0);
      }
      else
      {
        break;
      }
    }

    // With pending builds, the speedup button is shown. With none, the empty-state container and
    // the shop button are shown instead.
    bool active = _buildList.Count > 0;
    _nothingHereContainer.SetActive(!active);
    _speedupButtonRoot.SetActive(active);
    _shopButtonRoot.SetActive(!active);
  }

  /// <summary>
  /// The final assignment replaces the discounted total, so the returned price is 20 Gold per
  /// unfinished build; for example, 3 unfinished builds cost 60. totalTime still sums the remaining
  /// seconds and decides whether the button is enabled.
  /// </summary>
  protected override Currencies SpeedupCost(out int totalTime)
  {
    decimal totalCost = 0;
    decimal maxCost = 0;
    totalTime = 0;
    int count = 0;

    foreach (var info in _buildList)
    {
      if (!info.IsFinished)
      {
        // The remaining time is truncated to whole seconds before it is priced and summed.
        int timeLeft = (int)info.Timeleft;
        decimal cost = GoldCostUtility.GetSpeedupCostGoldForSeconds(timeLeft);

        maxCost = Math.Max(maxCost, cost);
        totalCost += cost;
        totalTime += timeLeft;
        ++count;
      }
    }
    YCoolSDK.Channel.Utils.Log("CraneQueuePopupView总时间:" + totalTime + "__" + totalCost);
    if (count > 1)
    {
      // With more than one build, the sum is cut to 75%, rounded, and held at 1 or more. For
      // example, 10 + 6 = 16 becomes 12.
      totalCost = Math.Max(1, Math.Round((decimal)0.75 * totalCost));
    }

    totalCost = Math.Max(totalCost, maxCost);
    totalCost = (int)(count * new decimal(20));
    return new Currencies("Gold", totalCost);
  }
}
