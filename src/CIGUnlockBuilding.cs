/*
 * Drives a building whose upgrades unlock another island. Upgrading waits for the expansion block
 * at an offset tile to be bought and, if checkForRoad is set, for a road. Completing level 1
 * unlocks the island and its connection. On load, if the island is already unlocked, the blocks
 * under the footprint are unlocked and activation is finished.
 */
using CIG.Translation;
using IXBERO.Core;
using LanvoRix;
using System.Collections.Generic;
using QUAMEZA.ExtensionMethods;
using UnityEngine;

public class CIGUnlockBuilding : CIGBuilding {
  public Island unlocksIsland;
  public int unlockTileOffsetU;
  public int unlockTileOffsetV;

  /// <summary>
  /// Offsets the placed tile's index; for example, tile (10,8) with unlockTileOffsetU 1 and
  /// unlockTileOffsetV -2 gives (11,6).
  /// </summary>
  protected GridIndex UnlockTileIndex {
    get {
      var result = tile.index;
      result.u += unlockTileOffsetU;
      result.v += unlockTileOffsetV;
      return result;
    }
  }

  public override bool CanUpgrade {
    get {
      // No block at the index means no restriction; only an existing, locked block stops the
      // upgrade.
      CIGExpansions.ExpansionBlock block = _expansions.reference.GetBlockForIndex(UnlockTileIndex);
      if (block != null && !block.Unlocked) {
        return false;
      }
      if (checkForRoad && !HasRoad) {
        return false;
      }
      return base.CanUpgrade;
    }
  }

  public override bool InfoRequiresFrequentRefresh {
    get {
      return IsUpgrading && base.InfoRequiresFrequentRefresh;
    }
  }

  public override bool CanSpeedup {
    get {
      return IsUpgrading && base.CanSpeedup;
    }
  }

  #region Translatable Text

  public override List<CIGEnums.BuildingProperty> ShownProperties {
    get {
      var properties = base.ShownProperties;
      if (properties == null) {
        properties = new List<CIGEnums.BuildingProperty>();
      }

      if (!IsUpgrading) {
        properties.Add(CIGEnums.BuildingProperty.Text);
      }
      return properties;
    }
  }
  #endregion

  /// <summary>
  /// Priced only in gold, taken from _instantGoldCost.
  /// </summary>
  public Currencies UpgradeImmediatelyCost {
    get {
      return new Currencies("Gold", _instantGoldCost);
    }
  }

  protected override bool UseGreyShader {
    get {
      return false;
    }
  }

  public override bool UpgradeImmediately() {
    if (!CanUpgrade) return false;
    // The base upgrade and the gold statistic run inside the callback only once spending succeeds;
    // the returned bool is whatever SpendCurrencies reports.
    return GameState.SpendCurrencies(UpgradeImmediatelyCost, delegate (bool succes, Currencies spent) {
      if (succes) {
        base.UpgradeImmediately();
        SingletonMonobehaviour<LanvoRix.GameStats>.InstanceAs<CIGGameStats>().AddGoldSpent_ImmediateBuild((int)spent.GetValue("Gold"));
      }
    });
  }

  protected override void OnDeserialized() {
    base.OnDeserialized();

    bool hasBlock = false;
    if (GameState.IsIslandUnlocked(unlocksIsland)) {
      GridIndex index = this.UnlockTileIndex;
      // Walks the footprint backwards from the unlock index; with index (10,8) and size (2,2) it
      // visits (10,8), (10,7), (9,8) and (9,7).
      for (int u = index.u; u > index.u - this.tile.size.u; u--) {
        for (int v = index.v; v > index.v - this.tile.size.v; v--) {
          GridIndex subIndex = new GridIndex(u, v);
          var block = _expansions.reference.GetBlockForIndex(subIndex);
          hasBlock |= block != null;
          if (block != null && !block.Unlocked) {
            // Locked blocks are marked unlockable and then unlocked at zero cost, because the
            // island is already unlocked in the saved state.
            block.CanUnlock = true;
            _expansions.reference.UnlockBlock(block, Currencies.Zero);
          }
        }
      }
    }

    // A saved building that is not yet activated but whose island is already unlocked is upgraded
    // now; an activated one only gets its vehicle spawned.
    if (!Activated) {
      if (GameState.IsIslandUnlocked(unlocksIsland)) {
        if (!hasBlock) {
          Debug.LogError(string.Format("{1}: no blocks close to {0}! (key is {2})", UnlockTileIndex, this.name, this.serializing.StorageKey));
        }
        PerformUpgrade();
        SpawnVehicle();
      }
    }
    else {
      SpawnVehicle();
    }
  }

  /// <summary>
  /// Checks the same conditions in the same order as CanUpgrade, so the message names the first
  /// blocker: a locked block comes before a missing road.
  /// </summary>
  public override ILocalizedString ReasonWhyCantUpgrade() {
    var expansions = _expansions.reference;
    if (expansions == null) return null;
    var block = expansions.GetBlockForIndex(UnlockTileIndex);
    if (block != null && !block.Unlocked) {
      ILocalizedString stepsToComplete;
      // Before activation the text speaks of activating the building, afterwards of upgrading it.
      if (!Activated) {
        stepsToComplete = Localization.Key("steps_to_complete_to_activate_this_building");
      }
      else {
        stepsToComplete =Localization.Key("steps_to_complete_to_be_able_to_upgrade_this_building");
      }
      ILocalizedString buyExpansion = Localization.Key("buy_expansion_first");
      return Localization.Format("{0}:\n{1}", stepsToComplete, buyExpansion);
    }
    if (checkForRoad && !HasRoad) {
      ILocalizedString stepsToComplete;
      if (!Activated) {
        stepsToComplete = Localization.Key("steps_to_complete_to_activate_this_building");
      }
      else {
        stepsToComplete = Localization.Key("steps_to_complete_to_be_able_to_upgrade_this_building");
      }
      ILocalizedString needsRoad = Localization.Key("building_needs_road");
      return Localization.Format("{0}:\n{1}", stepsToComplete, needsRoad);
    }
    return base.ReasonWhyCantUpgrade();
  }

  public override ILocalizedString InfoText() {
    // During an upgrade the base text is shown instead of the island text.
    if (IsUpgrading) return base.InfoText();
    if (Activated) {
      return Localization.Format(Localization.Key("you_can_go_to"), unlocksIsland.GetDisplayName());
    }
    else {
      return Localization.Format(Localization.Key("unlocks_island"), unlocksIsland.GetDisplayName());
    }
  }

  protected override void OnUpgradeCompleted(double upgradedTime) {
    base.OnUpgradeCompleted(upgradedTime);
    // Only reaching level 1 unlocks the island and its connection from this building's island;
    // later levels just add transport.
    if (CurrentLevel == 1) {
      GameState.SetIslandUnlocked(unlocksIsland);
      GameState.SetConnectionUnlocked(island, unlocksIsland);
    }
    // Every completed upgrade adds 50 transport and one more vehicle.
    IslandState.AddTransport(50);
    SpawnVehicle();
  }

  protected override void ClickHandler(GameObject target) {
    if (IsUpgrading) {
      base.ClickHandler(target);
      return;
    }
    // An island that is not available gets a generic OK popup instead of the unlock popup.
    if (unlocksIsland.IsAvailable()) {
      SingletonMonobehaviour<PopupManager>.Instance.RequestPopup(new UnlockBuildingPopupRequest(this));
    } else {
      SingletonMonobehaviour<PopupManager>.Instance.RequestPopup(GenericPopupRequest.GetOkPopup(CIG.Translation.Localization.Key("quanotro.coming"), CIG.Translation.Localization.Key("quanotro.coming")));
    }
  }
  [SerializeField]
  private PathFollowingVehicle _vehiclePrefab;
  [SerializeField]
  private Splines.BezierSpline _vehiclePath;
  [SerializeField]
  private int _pathPointCount = 20;

  private MagicalReference<CIGExpansions> _expansions = new MagicalReference<CIGExpansions>();

  /// <summary>
  /// Each call instantiates a new vehicle, so loading and every completed upgrade add one more;
  /// without a prefab it only logs a warning.
  /// </summary>
  private void SpawnVehicle() {
    if (_vehiclePrefab == null) {
      Debug.LogWarning("No vehicle prefab has been set for this unlock building", this);
      return;
    }
    var vehicle = Instantiate(_vehiclePrefab);
    vehicle.Init(_vehiclePath, _pathPointCount);
  }
}
