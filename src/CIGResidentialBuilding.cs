using System;
using System.Collections.Generic;
using LanvoRix;

/// <summary>
/// Housing: MaxPeople homes, lived in (People) while the building stands finished, activated and
/// connected by road. Both are counted in the island state (Housing, Population).
/// </summary>
public class CIGResidentialBuilding : CIGBuilding
{
    public int maxPeopleBaseValue;

    private int _housingGiven;
    private int _populationGiven;

    public int MaxPeople
    {
        get { return PeopleAtLevel(CurrentLevel); }
    }

    public int People
    {
        get { return State == BuildingState.Normal && Activated && HasRoad ? MaxPeople : 0; }
    }

    public override List<CIGEnums.BuildingProperty> ShownProperties
    {
        get
        {
            List<CIGEnums.BuildingProperty> properties = base.ShownProperties;
            properties.Add(CIGEnums.BuildingProperty.People);
            return properties;
        }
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

    /// <summary>
    /// How many homes the step to toLevel adds.
    /// </summary>
    public int UpgradePeople(int toLevel)
    {
        return Math.Max(0, PeopleAtLevel(toLevel) - MaxPeople);
    }

    /// <summary>
    /// The base value at level 0, growing evenly to twice that at maximumLevel; e.g. base 10 and
    /// maximum 5 give 14 at level 2.
    /// </summary>
    private int PeopleAtLevel(int level)
    {
        if (maximumLevel <= 0)
        {
            return maxPeopleBaseValue;
        }
        return maxPeopleBaseValue + level * maxPeopleBaseValue / maximumLevel;
    }

    protected override void OnUpgradeCompleted(double upgradedTime)
    {
        base.OnUpgradeCompleted(upgradedTime);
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

    protected override void OnDestroy()
    {
        IslandState islandState = IslandState;
        if (islandState != null)
        {
            islandState.AddHousing(-_housingGiven);
            islandState.AddPopulation(-_populationGiven);
        }
        _housingGiven = 0;
        _populationGiven = 0;

        base.OnDestroy();
    }

    /// <summary>
    /// Adds the change since the last call to the island's Housing and Population.
    /// </summary>
    private void UpdateIslandState()
    {
        IslandState islandState = IslandState;
        if (islandState == null)
        {
            return;
        }

        int housing = State == BuildingState.Normal && Activated ? MaxPeople : 0;
        int population = People;
        islandState.AddHousing(housing - _housingGiven);
        islandState.AddPopulation(population - _populationGiven);
        _housingGiven = housing;
        _populationGiven = population;
    }
}
