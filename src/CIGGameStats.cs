using System.Collections.Generic;
using LanvoRix;
using UnityEngine;

/// <summary>
/// The city's counters. Keys (ints unless noted): DaysPlayedStreak, SpeedupsExecuted,
/// CashSpent_BulldozerQueue, GoldSpent_CraneQueue, GoldSpent_ImmediateBuild, VideosWatched,
/// NumberOfExpansionsPurchased, BuildingsDemolished, and the Currencies CurrenciesEarned and
/// CurrenciesSpent (goals pick one currency with "sub-key").
/// </summary>
public class CIGGameStats : GameStats
{
    public const string DaysPlayedStreakKey = "DaysPlayedStreak";
    public const string SpeedupsExecutedKey = "SpeedupsExecuted";
    public const string CashSpentBulldozerQueueKey = "CashSpent_BulldozerQueue";
    public const string GoldSpentCraneQueueKey = "GoldSpent_CraneQueue";
    public const string GoldSpentImmediateBuildKey = "GoldSpent_ImmediateBuild";
    public const string VideosWatchedKey = "VideosWatched";
    public const string NumberOfExpansionsPurchasedKey = "NumberOfExpansionsPurchased";
    public const string BuildingsDemolishedKey = "BuildingsDemolished";
    public const string CurrenciesEarnedKey = "CurrenciesEarned";
    public const string CurrenciesSpentKey = "CurrenciesSpent";

    /// <summary>
    /// A new game starts every counter at zero, so the goals reading them (and their titles) have
    /// a value from the start.
    /// </summary>
    protected override void InitializeValues()
    {
        base.InitializeValues();

        string[] counters = { DaysPlayedStreakKey, SpeedupsExecutedKey, CashSpentBulldozerQueueKey, GoldSpentCraneQueueKey,
            GoldSpentImmediateBuildKey, VideosWatchedKey, NumberOfExpansionsPurchasedKey, BuildingsDemolishedKey };
        foreach (string key in counters)
        {
            if (GetValue(key, null) == null)
            {
                SetValue(key, 0);
            }
        }
        if (GetValue(CurrenciesEarnedKey, null) == null)
        {
            SetValue(CurrenciesEarnedKey, Currencies.Zero);
        }
        if (GetValue(CurrenciesSpentKey, null) == null)
        {
            SetValue(CurrenciesSpentKey, Currencies.Zero);
        }
    }

    public int NumberOfExpansionsPurchased
    {
        get { return GetValue<int>(NumberOfExpansionsPurchasedKey, 0); }
    }

    /// <summary>
    /// Every building prefab of the game (the catalogue, not the built ones).
    /// </summary>
    public List<CIGBuilding> AllBuildings
    {
        get
        {
            List<CIGBuilding> buildings = new List<CIGBuilding>();
            foreach (GameObject prefab in GameObjectManager.Instance.AdditionalPrefabs)
            {
                CIGBuilding building = prefab != null ? prefab.GetComponent<CIGBuilding>() : null;
                if (building != null)
                {
                    buildings.Add(building);
                }
            }
            return buildings;
        }
    }

    public void ResetDaysPlayedStreak()
    {
        SetValue(DaysPlayedStreakKey, 0);
    }

    public void AddDaysPlayedStreak(int days)
    {
        AddInt(DaysPlayedStreakKey, days);
    }

    /// <summary>
    /// Counts one executed speed-up. The argument (0 at every caller) is not used.
    /// </summary>
    public void AddSpeedupExecuted(int unused)
    {
        AddInt(SpeedupsExecutedKey, 1);
    }

    public void AddCashSpent_BulldozerQueue(int cash)
    {
        AddInt(CashSpentBulldozerQueueKey, cash);
    }

    public void AddGoldSpent_CraneQueue(int gold)
    {
        AddInt(GoldSpentCraneQueueKey, gold);
    }

    public void AddGoldSpent_ImmediateBuild(int gold)
    {
        AddInt(GoldSpentImmediateBuildKey, gold);
    }

    public void RegisterVideoWatchedEvent()
    {
        AddInt(VideosWatchedKey, 1);
    }

    public void AddNumberOfExpansionsPurchased(int count)
    {
        AddInt(NumberOfExpansionsPurchasedKey, count);
    }

    public void AddCurrenciesEarned(Currencies currencies)
    {
        SetValue(CurrenciesEarnedKey, GetValue<Currencies>(CurrenciesEarnedKey, Currencies.Zero) + currencies);
    }

    public void AddCurrenciesSpent(Currencies currencies)
    {
        SetValue(CurrenciesSpentKey, GetValue<Currencies>(CurrenciesSpentKey, Currencies.Zero) + currencies);
    }

    /// <summary>
    /// How many buildings with this name stand on the loaded island (placed, moving or built).
    /// </summary>
    public int NumberOf(string buildingName)
    {
        int count = 0;
        foreach (CIGBuilding building in Object.FindObjectsOfType<CIGBuilding>())
        {
            if (building.CachedName == buildingName && building.tile != null
                && (building.tile.status == GridTile.Status.Created || building.tile.status == GridTile.Status.Moving))
            {
                count++;
            }
        }
        return count;
    }

    /// <summary>
    /// Destroyer's TileDestroyedEvent: a demolished building (not a road, not a cancelled
    /// preview) is counted.
    /// </summary>
    public void OnTileDestroyed(GridTile tile, GridTile.Status priorStatus)
    {
        if (priorStatus == GridTile.Status.Created && tile.GetComponent<Building>() != null)
        {
            AddInt(BuildingsDemolishedKey, 1);
        }
    }
}
