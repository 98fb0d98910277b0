/*
 * Turns a bought sign into a gold chest: after EnableChest, Buy credits the reward as unprocessed
 * chest gold, hides the sign and gives the chest a 15-second UTC timer that collects it.
 */
using IXBERO.Core;
using LanvoRix;
using System;
using UnityEngine;

public class CIGBuySign : MonoBehaviour {
  [SerializeField]
  private CIGBuySignChest _chest;
  [SerializeField]
  private SpriteRenderer _sign;
  protected bool _haveChest;

  public void Buy(decimal reward) {
    if (!_haveChest) return;
    SingletonMonobehaviour<GameState>.InstanceAs<CIGGameState>().UnprocessedChestGold += reward;

    if (this._sign != null) {
      this._sign.enabled = false;
    }
    var automaticCollectTimer = SingletonMonobehaviour<TimerManager>.Instance.CreateClockTimer(DateTimeKind.Utc, TimeSpan.FromSeconds(15), _chest.Collect);
    _chest.transform.parent = transform.parent;
    _chest.Init(reward, automaticCollectTimer);
  }

  public void EnableChest() {
    _chest.gameObject.SetActive(true);
    _haveChest = true;
  }
  private void OnGridTileStatusChanged(GridTile.Status oldStatus) {
    // This is true once Unity has destroyed this object, so late status changes skip the chest.
    if (this == null) return;
    _chest.OnGridTileStatusChanged(oldStatus);
  }
}
