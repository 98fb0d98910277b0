using System;
using System.Collections.Generic;
using CIG.Translation;
using IXBERO.Scheduling;
using LanvoRix;
using UnityEngine;

/// <summary>
/// A business: MaxEmployees jobs, filled (Employees) while it stands finished, activated and
/// connected by road, and a profit every profitTime seconds that the player collects by tapping
/// the building. Jobs and employees are counted in the island state.
/// </summary>
public class CIGCommercialBuilding : CIGBuilding
{
    /// <summary>
    /// The save key of the game time (Timing.time) at which the next profit is ready.
    /// </summary>
    private const string ProfitTimeKey = "profitTime";

    private static int _extraCollectTimes;

    public int maxEmployeesBaseValue;
    public Currencies baseProfitCurrencies = new Currencies();
    /// <summary>
    /// Seconds from one profit to the next.
    /// </summary>
    public int profitTime = 60;

    private double _profitReadyTime = -1d;
    private int _jobsGiven;
    private int _employeesGiven;

    /// <summary>
    /// While on (an ad effect), every collection pays times extra profits.
    /// </summary>
    public static void EnableMultipleCollect(int times)
    {
        _extraCollectTimes = times;
    }

    public static void DisableMultipleCollect()
    {
        _extraCollectTimes = 0;
    }

    #region Properties

    public int MaxEmployees
    {
        get { return JobsAtLevel(CurrentLevel); }
    }

    public int Employees
    {
        get { return IsWorking ? MaxEmployees : 0; }
    }

    /// <summary>
    /// The profit of one period at the current level.
    /// </summary>
    public Currencies CurrentProfit
    {
        get { return ProfitAtLevel(CurrentLevel); }
    }

    /// <summary>
    /// What the building earns now: nothing while it does not work.
    /// </summary>
    public Currencies Profit
    {
        get { return IsWorking ? CurrentProfit : Currencies.Zero; }
    }

    public bool IsProfitReady
    {
        get { return IsWorking && _profitReadyTime >= 0d && Timing.time >= _profitReadyTime; }
    }

    public override bool HasRoad
    {
        get
        {
            return base.HasRoad;
        }
        protected set
        {
            base.HasRoad = value;
            UpdateIslandState();
        }
    }

    public override List<CIGEnums.BuildingProperty> ShownProperties
    {
        get
        {
            List<CIGEnums.BuildingProperty> properties = base.ShownProperties;
            properties.Add(CIGEnums.BuildingProperty.Employees);
            properties.Add(CIGEnums.BuildingProperty.Profit);
            if (baseProfitCurrencies.Contains(Currencies.XPCurrency))
            {
                properties.Add(CIGEnums.BuildingProperty.ProfitXp);
            }
            properties.Add(CIGEnums.BuildingProperty.TimeUntilProfit);
            return properties;
        }
    }

    public override bool InfoRequiresFrequentRefresh
    {
        get { return true; }
    }

    private bool IsWorking
    {
        get { return State == BuildingState.Normal && Activated && HasRoad; }
    }

    #endregion

    #region Level values

    public int UpgradeJobs(int toLevel)
    {
        return Math.Max(0, JobsAtLevel(toLevel) - MaxEmployees);
    }

    public Currencies UpgradeProfit(int toLevel)
    {
        return ProfitAtLevel(toLevel) - CurrentProfit;
    }

    /// <summary>
    /// The base value at level 0, growing evenly to twice that at maximumLevel.
    /// </summary>
    private int JobsAtLevel(int level)
    {
        if (maximumLevel <= 0)
        {
            return maxEmployeesBaseValue;
        }
        return maxEmployeesBaseValue + level * maxEmployeesBaseValue / maximumLevel;
    }

    private Currencies ProfitAtLevel(int level)
    {
        if (maximumLevel <= 0)
        {
            return baseProfitCurrencies;
        }
        return baseProfitCurrencies * (1m + (decimal)level / maximumLevel);
    }

    /// <summary>
    /// The time until the next profit, or "ready".
    /// </summary>
    public ILocalizedString TimeLeftString()
    {
        if (!IsWorking || _profitReadyTime < 0d)
        {
            return Localization.EmptyLocalizedString;
        }
        if (IsProfitReady)
        {
            return Localization.Key("building_profit_ready");
        }
        return Localization.TimeSpan(TimeSpan.FromSeconds(Math.Ceiling(_profitReadyTime - Timing.time)), false);
    }

    #endregion

    #region Profit

    /// <summary>
    /// A ready profit is collected by tapping; otherwise the tap does what it does for every
    /// building.
    /// </summary>
    protected override void ClickHandler(GameObject target)
    {
        if (IsProfitReady && tile.status == GridTile.Status.Created && !IsUpgrading)
        {
            CollectProfit();
            return;
        }

        base.ClickHandler(target);
    }

    private void CollectProfit()
    {
        Currencies profit = CurrentProfit * (1 + _extraCollectTimes);
        GameState.EarnCurrencies(profit, this);

        Vector3 position = tile.spriteRenderer != null ? tile.spriteRenderer.bounds.center : transform.position;
        Pling pling = OverlayManager.Instance.CreatePling(PlingAssetCollection.Instance.GetAsset(CIGEnums.PlingType.Cash), position);
        pling.Show(Localization.Integer(profit.GetValue("Cash")));
        CIGAudioManager.Instance.PlayClip(CIGEnums.Clip.CollectCoinsCash);

        StartProfitPeriod();
    }

    private void StartProfitPeriod()
    {
        _profitReadyTime = Timing.time + profitTime;
        serializing.Serialize();
    }

    #endregion

    #region State changes

    protected override void OnConstructionCompleted()
    {
        base.OnConstructionCompleted();
        if (Activated)
        {
            _profitReadyTime = Timing.time + profitTime;
        }
    }

    protected override void OnUpgradeCompleted(double upgradedTime)
    {
        base.OnUpgradeCompleted(upgradedTime);
        if (_profitReadyTime < 0d && Activated && State == BuildingState.Normal)
        {
            StartProfitPeriod();
        }
        UpdateIslandState();
    }

    protected override void OnDemolishStarted()
    {
        base.OnDemolishStarted();
        UpdateIslandState();
    }

    protected override void OnDemolishCancelled()
    {
        base.OnDemolishCancelled();
        UpdateIslandState();
    }

    protected override void OnSerialize(Dictionary<string, object> values)
    {
        base.OnSerialize(values);

        if (_profitReadyTime >= 0d)
        {
            values[ProfitTimeKey] = _profitReadyTime;
        }
        else
        {
            values.Remove(ProfitTimeKey);
        }
    }

    protected override void OnDeserialize(Dictionary<string, object> values)
    {
        base.OnDeserialize(values);

        object value;
        _profitReadyTime = values.TryGetValue(ProfitTimeKey, out value) ? Convert.ToDouble(value) : -1d;
    }

    protected override void OnDeserialized()
    {
        base.OnDeserialized();

        if (_profitReadyTime < 0d && Activated && State == BuildingState.Normal)
        {
            StartProfitPeriod();
        }
    }

    protected override void OnDestroy()
    {
        IslandState islandState = IslandState;
        if (islandState != null)
        {
            islandState.AddJobs(-_jobsGiven);
            islandState.AddEmployees(-_employeesGiven);
        }
        _jobsGiven = 0;
        _employeesGiven = 0;

        base.OnDestroy();
    }

    /// <summary>
    /// Adds the change since the last call to the island's Jobs and Employees.
    /// </summary>
    private void UpdateIslandState()
    {
        IslandState islandState = IslandState;
        if (islandState == null)
        {
            return;
        }

        int jobs = State == BuildingState.Normal && Activated ? MaxEmployees : 0;
        int employees = Employees;
        islandState.AddJobs(jobs - _jobsGiven);
        islandState.AddEmployees(employees - _employeesGiven);
        _jobsGiven = jobs;
        _employeesGiven = employees;
    }

    #endregion
}
